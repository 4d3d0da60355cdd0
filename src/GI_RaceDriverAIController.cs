/*
 * Drives an AI race car on every physics step. It tracks which pair of track interface planes the
 * car sits between, takes a target speed from the matched race line node, cuts that speed for
 * nearby cars, and turns the result into throttle and steering, which the overridden getters
 * expose. Child trigger colliders are built in Awake, and the Register methods fill per-step
 * threat slots, an interest list and lane speed data. FixedUpdate reads all of these and clears
 * them at its end, together with the one-step overrides from SetMinimumSpeed,
 * SetTargetSpeedOverride and SetHandBrakeOverride. A recovery mode alternates reverse and forward
 * steps when the car points the wrong way or stalls. After 20 seconds in recovery, the car either
 * retires or is reset through the track manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/************************************************************************************

	Keeps track of car's position on the track and determines the target speed and steering angle
	required to travel at the max possible speed allowable around the race track.

/************************************************************************************/


[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Car))]

//-----------------------------------------------------------------------------
// GI_RaceDriverAIController
//-----------------------------------------------------------------------------
public class GI_RaceDriverAIController : GI_RaceDriverAbstractController
{	
	// Public members	
	public bool					Active = true;
	/// <summary>
	/// Sets the voluntary lane change threshold of 1000 - 100 × SkillLevel fixed steps (5 gives
	/// 500, 10 gives 0) and is passed to the manager's adaptable skill factor in
	/// ComputeTargetSpeed.
	/// </summary>
	public int					SkillLevel = 5;
	/// <summary>
	/// A gap beside a long range threat narrower than this is not used to pass it. In the fallback
	/// case, gap / AvoidanceWidth is the chance of trying the wider gap anyway.
	/// </summary>
	public float				AvoidanceWidth = 2.50f;	// the amount of space required to drive through
	/// <summary>
	/// The race line the car has asked for. TempRLN is the index matched to it at the current
	/// interface, and PrevRLN is the line the road-ahead point blends away from during a lane
	/// change.
	/// </summary>
	public int					CurrRLN;
	
	// Driving state
	private float				CurrentSpeed;
	/// <summary>
	/// Speeds here are in mph, the same units as Car.GetCurrentMPH, so each speed cut below
	/// compares like with like.
	/// </summary>
	private float				TargetSpeed;
	/// <summary>
	/// Holds the last step's final TargetSpeed. Behind a slower front car, it limits how fast the
	/// target can rise.
	/// </summary>
	private float				PrevSpeed;
	private Vector3				CurrentPosition;
	private int					TempRLN;
	private int					PrevRLN;
	private Vector3				VectorToTarget;
	private float				Throttle;
	private float				Steering;
	private bool				isBraking;
	/// <summary>
	/// Filled by reference from GetRoadAheadPosition on each racing step after being reset to
	/// false. It switches the merge trigger on and blocks voluntary lane changes.
	/// </summary>
	private bool				mergeInProgress;
	private float				mergeAheadDistance;
	
	// Track state
	private GI_RaceTrackManager	TrackManager;
	/// <summary>
	/// Copied from the track manager in Start. The look-ahead distance is CurrentSpeed times the
	/// ratio, clamped between the min and max.
	/// </summary>
	private float				PredictionSpeedRatio;
	private float				MinPredictionDistance;
	private float				MaxPredictionDistance;
	/// <summary>
	/// Index into TrackManager.TrackInterfaces. UpdateTrackPosition keeps PreviousInterfaceNum one
	/// below it, wrapping from 0 to the last index.
	/// </summary>
	private int					CurrentInterfaceNum;
	private int					PreviousInterfaceNum;
	private GI_RaceTrackManager_TrackInterface CurrentTarget;
	private GI_RaceTrackManager_TrackInterface PreviousTarget;
	/// <summary>
	/// Counts racing fixed steps since the last lane change. Start sets it to -500, so with
	/// SkillLevel 5 the first voluntary change needs 1000 steps.
	/// </summary>
	private int					LaneChangeDecisionCounter;
	/// <summary>
	/// Seconds since the last lane change. Divided by LaneChangeDuration and clamped to 0..1, it
	/// becomes the blend between PrevRLN and TempRLN, and at 1 or more a new change is allowed.
	/// </summary>
	private float				LaneChangeInterpolator;
	
	// Cached components
	private Transform			MyTransform;
	private Rigidbody			MyRigidBody;
	private Car					MyCar;
	
	// Race state
	private int					GameFrameCounter;
	/// <summary>
	/// Seconds spent in recovery. Once it passes 20, the car retires or is reset.
	/// </summary>
	private float				CrashTimer;
	private bool				RetiredFromRace;
	private bool				FinishedRace;
	private bool				ResettingCar;
	private bool				HandBrakeOverride;
	
	// Private members	
	private float				SkillBias = 3.5f;
	/// <summary>
	/// Both stay at 200 until the car first comes within an interface's radius of its race line
	/// node.
	/// </summary>
	private float				CurrentTargetSpeed = 200.0f;
	private float				PrevTargetSpeed = 200.0f;
	
    // Options
    private GI_RaceDriverLaneSpeedInfo LaneInfo = new GI_RaceDriverLaneSpeedInfo();        // Used to track and compare speed of nearby cars, distance from them, as well as where they are on this quadrant
    /// <summary>
    /// Steering moves toward its target by CurrentSpeed / 80 of the difference each step, capped at
    /// all of it. At 40 mph it covers half the gap, and at rest it does not change.
    /// </summary>
    private float maxSpeedBias = 80.0f;
    private GI_RaceTrackManager_TrackData	TrackData = new GI_RaceTrackManager_TrackData ();
    /// <summary>
    /// Track data for the long range threat car, filled relative to this car and used for wall
    /// planes and sphere-cast direction during avoidance.
    /// </summary>
    private GI_RaceTrackManager_TrackData	ThreatTrackData = new GI_RaceTrackManager_TrackData ();

	/// <summary>
	/// Seconds a lane change takes to blend fully onto the new race line.
	/// </summary>
	private float				LaneChangeDuration = 1.0f;

	private GameObject 			MergeAITrigger;

    // Threat Information
    List<GI_RaceDriverAIThreatInfo> Threats = new List<GI_RaceDriverAIThreatInfo>();
	/// <summary>
	/// Appended to by RegisterInterest and cleared at the end of every step. RemoveCar and ResetCar
	/// wait for it to be empty.
	/// </summary>
	List<GI_RaceDriverAIThreatInfo> InterestObjects = new List<GI_RaceDriverAIThreatInfo>();

    /// <summary>
    /// Reused each step and changed field by field, so no new vectors are built. VelocityVector2D's
    /// y is never written, so it stays 0.
    /// </summary>
    private Vector3 ForwardVector2D = Vector3.zero;
	private Vector3 CurrentTargetLook2D = Vector3.zero;
	private Vector3 VelocityVector2D = Vector3.zero;
 	
    /// <summary>
    /// -1 means unset. Both are reset to -1 at the end of every FixedUpdate, so a caller must set
    /// them again on each step they should apply.
    /// </summary>
    private float               MinimumSpeed = -1;
	private float               TargetSpeedOverride = -1;
	
	//---------------------------------------------------------
	public override float GetThrottle() { return Throttle; }
	public override float GetSteering() { return Steering; } 	
	public override bool IsBraking() { return isBraking; } 	
	/// <summary>
	/// Returns the matched line TempRLN, not the requested CurrRLN. Other cars compare this value
	/// against their own TempRLN.
	/// </summary>
	public override int GetCurrentRaceLine() { return TempRLN; }
	public override bool IsActive() { return Active; }
	public override float GetCurrentMPH() { return MyCar.GetCurrentMPH(); }
	//---------------------------------------------------------
	
	//---------------------------------------------------------
	protected override void Awake() {
		// The base class Awake runs first, before the component caches and triggers are set up.
		base.Awake();
	
		// May be null. FixedUpdate then marks the controller Disconnected and does nothing.
		TrackManager = GI_RaceTrackManager.Instance;
		MyCar = GetComponent<Car>();
		MyTransform = transform;
		MyRigidBody = rigidbody;

        // Build Threat Triggers
        BuildTriggers();
    }

    /// <summary>
    /// Builds six child trigger objects: front, left, right, long range, sphere and merge. Only the
    /// merge trigger starts inactive, and FixedUpdate turns it on while a merge is in progress.
    /// Offsets and sizes are in the car's local space, with z forward.
    /// </summary>
    private void BuildTriggers() {
        // Front Trigger
        BuildTriggerObject("Front AI Trigger", "Car Trigger", true, "CarBoxTrigger", new Vector3(0, 1, 13.9f), new Vector3(2.34f, 10.37f, 30), ThreatRegion.Front);
        // Left Trigger
        BuildTriggerObject("Left AI Trigger", "Car Trigger", true, "CarBoxTrigger", new Vector3(-7, 1, 0), new Vector3(12, 10, 40), ThreatRegion.Left);
        // Right Trigger
        BuildTriggerObject("Right AI Trigger", "Car Trigger", true, "CarBoxTrigger", new Vector3(7, 1, 0), new Vector3(12, 10, 40), ThreatRegion.Right);
        // Long Range Trigger
        BuildTriggerObject("Long Range AI Trigger", "Car Trigger", true, "CarLongRangeTrigger", new Vector3(0, 1, 60), new Vector3(22.24f, 10, 120), ThreatRegion.LongRange);
        // Sphere Trigger
        BuildTriggerObject("Sphere Trigger", "Car Trigger", true, "CarSphereTrigger", Vector3.zero, new Vector3(200, 0, 0), ThreatRegion.Sphere);
        // Special Merge AI Trigger
        MergeAITrigger = BuildTriggerObject("Merge AI Trigger", "Car Trigger", false, "CarBoxTrigger", new Vector3(0, 1, 13.9f), new Vector3(20.0f, 10.37f, 30), ThreatRegion.Merge);
    }

    /// <summary>
    /// Creates a child at the car's local origin with identity rotation and unit scale, so the
    /// collider center and size act directly in car space. It adds a sphere or box trigger
    /// according to the script name, then attaches that script by name and tags it with the region.
    /// </summary>
    private GameObject BuildTriggerObject(string objectName, string objectLayer, bool objectEnabled, string triggerScript, Vector3 center, Vector3 size, ThreatRegion threatRegion) {
        int layerNum = LayerMask.NameToLayer(objectLayer);
        GameObject myGameObject = new GameObject(objectName);
        myGameObject.layer = layerNum;
        myGameObject.transform.parent = MyTransform;
        myGameObject.transform.localPosition = Vector3.zero;
        myGameObject.transform.localRotation = Quaternion.identity;
        myGameObject.transform.localScale = Vector3.one;

        if (triggerScript == "CarSphereTrigger") {
            SphereCollider sphere = myGameObject.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.center = center;
            // Only size.x is used, as the radius. The sphere trigger gets 200.
            sphere.radius = size.x;
            sphere.enabled = objectEnabled;
        }
        else if (triggerScript == "CarBoxTrigger" || triggerScript == "CarLongRangeTrigger") {
            BoxCollider box = myGameObject.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.center = center;
            box.size = size;
            box.enabled = true; // For functionality, can't disable these triggers
        }

        // The component is added by type name and cast with as. If it is not a CarTriggerBase, the
        // cast yields null and the region is left unset.
        CarTriggerBase myTrigger = myGameObject.AddComponent(triggerScript) as CarTriggerBase;
        if (myTrigger) {
            myTrigger.ColliderRegion = threatRegion;
        }

        // Activation comes last, so objectEnabled false gives an inactive object even though its
        // box collider itself is enabled.
        myGameObject.SetActive(objectEnabled);
        return myGameObject;
    }
	//---------------------------------------------------------
	
	//---------------------------------------------------------
	private void Start () {
        //
        // Build our Threats Array
        //

        for (int i = 0; i < 6; i++) {
            // Empty slots. A null tiGameObject means nothing was seen in that region this step.
            GI_RaceDriverAIThreatInfo newThreatInfo = new GI_RaceDriverAIThreatInfo();
            newThreatInfo.tiGameObject = null;
            newThreatInfo.tiCollider = null;
            Threats.Add(newThreatInfo);
        }

		if (TrackManager != null) {	
			// Returns -1 when the start position lies in no track section. Only the other branch
			// sets Connected.
			CurrentInterfaceNum = TrackManager.GetInterface(MyTransform.position);
			
			if (CurrentInterfaceNum == -1) {
				Debug.Log("Starting Sector Error! Car not contained in valid section of track \n");
			}
			else {
				ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Connected;
				// Wraps at the start of the track. For example, interface 0 on a 40-interface
				// track has previous interface 39.
				PreviousInterfaceNum = (CurrentInterfaceNum == 0) ? TrackManager.TrackInterfaces.Count - 1 : CurrentInterfaceNum - 1;
				CurrentTarget = TrackManager.TrackInterfaces[CurrentInterfaceNum];
				PreviousTarget = TrackManager.TrackInterfaces[PreviousInterfaceNum];
				PredictionSpeedRatio = TrackManager.Prediction_SpeedRatio;
				MinPredictionDistance = TrackManager.MinTrackPrediction;
				MaxPredictionDistance = TrackManager.MaxTrackPrediction;

                // Fills TrackData for the starting interface before the first FixedUpdate reads
                // its Direction.
                TrackManager.GetTrackData(CurrentInterfaceNum, MyTransform, ref TrackData);

                ForwardVector2D = new Vector3(MyTransform.forward.x, 0, MyTransform.forward.z).normalized;
                CurrentTargetLook2D = new Vector3(CurrentTarget.Look.x, 0, CurrentTarget.Look.z).normalized;
			}
		}
		
		SetSkillLevel(SkillLevel);
		CurrentPosition = MyTransform.position;

		// Starts with no blend: the previous line equals the requested one.
		PrevRLN = CurrRLN;
		NavMode = GI_RaceDriverNavigationMode.LineFollowing;
		
		VectorToTarget = MyTransform.forward;
		// Delays the first voluntary lane change by 500 extra racing steps on top of the skill
		// threshold.
		LaneChangeDecisionCounter = -500;		
		LaneInfo.Clear();

		GameFrameCounter = 0;
		CrashTimer = 0.0f;
	}	
	//---------------------------------------------------------

	//---------------------------------------------------------
	public override GI_RaceDriverNavigationMode GetNavigationMode() {
		return NavMode;
	}
	
	public void SetNavigationMode(GI_RaceDriverNavigationMode navMode) {
		// Recovery cannot be overwritten here. FixedUpdate calls this with LineFollowing at the
		// end of every step, so any other mode set from outside lasts only until then.
		if (NavMode == GI_RaceDriverNavigationMode.Recovery) {
			return;
		}
		
		NavMode = navMode;
	}
    //---------------------------------------------------------
	
	//---------------------------------------------------------
	public void SetHandBrakeOverride() {
		HandBrakeOverride = true;
		
	}
    //---------------------------------------------------------
	
	//---------------------------------------------------------
	public void SetMinimumSpeed(float speed) {
		MinimumSpeed = speed;
	}
	//---------------------------------------------------------
	
	//---------------------------------------------------------
	public void SetTargetSpeedOverride(float speed) {
		TargetSpeedOverride = speed;
	}
    //---------------------------------------------------------
	
	//---------------------------------------------------------
	public override GI_RaceDriverController_GearStatus GetGearStatus() {
		// Neutral when disconnected, during Countdown or GetReady, or when rolling backwards with
		// a target under 2 mph. The recovery check only runs while this reports Engaged.
		if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) {
			return GI_RaceDriverController_GearStatus.Neutral;
		}

        GI_RaceTrackManager_RaceStatus raceStatus = TrackManager.GetRaceStatus();
		if (raceStatus == GI_RaceTrackManager_RaceStatus.Countdown ||
            raceStatus == GI_RaceTrackManager_RaceStatus.GetReady ||
            (CurrentSpeed < 0.0f && TargetSpeed < 2.0f)) {
            return GI_RaceDriverController_GearStatus.Neutral;
		}

		return GI_RaceDriverController_GearStatus.Engaged;
	}
	//---------------------------------------------------------
	
	//---------------------------------------------------------
	public void SetSkillLevel(int skill) {
		SkillLevel = skill;
	}
	//---------------------------------------------------------
	
	//---------------------------------------------------------
	public void RegisterLaneSpeed(GameObject gObject) {
		// Records lane traffic for this step. Each car within 200 units adds to the count and
		// speed sum used for averaging, and each race line keeps the speed of its nearest car.
		if (gObject == null) {
			return;	
		}

		Transform carTransform = gObject.transform;
		GI_RaceDriverAbstractController ai = gObject.GetComponent<GI_RaceDriverAbstractController>();
		Car car = gObject.GetComponent<Car>();
		

		if (car != null && ai != null && carTransform != null) {	
			// When we have found a match we have entered this parameter quadrant
			int RaceLine = ai.GetCurrentRaceLine();		
			// Counts only the other car's velocity along this car's forward axis, converted to
			// mph, with backward motion floored at 0.
			float carSpeed = Mathf.Max(Vector3.Dot(MyTransform.forward, car.rigidbody.velocity) * GI_Math.MPSTOMPH, 0);
			
			// Update Lane Information
			float dis = Vector3.Distance(carTransform.position, MyTransform.position);
			if (dis < 200) {
				LaneInfo.CarCount += 1;
				LaneInfo.CarSpeedSum += carSpeed;
			}
		
			// Keeps the nearest car per line. A line whose Distance is still infinity is treated
			// as empty by the lane choice in FixedUpdate.
			if (dis < LaneInfo.Distance[RaceLine]) {
				LaneInfo.Distance[RaceLine] = dis;
				LaneInfo.Speed[RaceLine] = carSpeed;
			}
		}
	}
	//---------------------------------------------------------
	
	//---------------------------------------------------------
	public Vector3 GetVectorToTarget() {
		if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) {
			return Vector3.zero;
		}
		
		return VectorToTarget;
	}
	//---------------------------------------------------------
	
	//---------------------------------------------------------
	public Vector3 GetCurrentPosition() {
		if (MyCar) {
			return MyCar.GetPosition();
		}		
		
		return Vector3.zero;
	}	
	//---------------------------------------------------------

	//---------------------------------------------------------
	public override int	GetCurrentTarget() {
		if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) {
			return -1;
		}
		
		return CurrentInterfaceNum;
	}
	//---------------------------------------------------------
	
	//---------------------------------------------------------
	public int GetPreviousTarget() {
		if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) {
			return -1;
		}
		
		// Derived from CurrentInterfaceNum rather than PreviousInterfaceNum. The two agree because
		// UpdateTrackPosition always keeps them consecutive.
		return (CurrentInterfaceNum == 0) ? TrackManager.TrackInterfaces.Count - 1 : CurrentInterfaceNum - 1;
	}
	//---------------------------------------------------------
		
	//---------------------------------------------------------
	public void RegisterInterest(GameObject go, Collider col, Collider trig) {
		// No duplicate check is made, so an object registered twice is tested twice in the sweep
		// check.
		GI_RaceDriverAIThreatInfo interest = new GI_RaceDriverAIThreatInfo();
		interest.tiGameObject = go;
		interest.tiCollider = col;
		interest.tiTrigger = trig;
		
		InterestObjects.Add(interest);
	}
	//---------------------------------------------------------

	//---------------------------------------------------------
	public void RegisterFrontThreat(ThreatRegion region, GameObject go, Collider col, Collider trig) {
		// Both Front and Merge triggers write into the Front slot, so the merge trigger widens
		// what counts as a car ahead.
		if (region != ThreatRegion.Merge && region != ThreatRegion.Front) { return; }
		if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) { return; }
		
		GI_RaceDriverAIThreatInfo t = Threats[(int)ThreatRegion.Front];
		
		BoxCollider box = (BoxCollider)trig;
		if (box == null) { return; }
		
		// The local z of the other car's origin is its distance straight ahead. Cars at negative
		// z, behind the car's center, are ignored.
		Vector3 localPos = MyTransform.InverseTransformPoint(go.transform.position);
		
		float dis = localPos.z;
	
		if (dis < 0) { return; } 
		
		// Stretch region.. lame hack
		if (region == ThreatRegion.Merge && mergeInProgress) {
			// need to adjust distance past what distance we know far away we are from this threat
			float MPHPenalty = 0;
			// Below 60 mph the divisor becomes 1100 instead of 100, which almost removes the
			// stretch.
			if (MyCar.GetCurrentMPH() < 60) { MPHPenalty = 1000; }
			
			// For example, mergeAheadDistance 50 above 60 mph gives a ratio of 0.5 and adds 2.5
			// units. Below 60 mph the ratio is about 0.045, adding about 0.23. The result is held
			// within 0..30.
			float speedRatio = mergeAheadDistance / (100+MPHPenalty);
			dis += 5 * speedRatio;
			dis = Mathf.Clamp(dis, 0, 30);
		}

		// Only the nearest front car this step is kept.
		if (t.tiGameObject != null) {
			if (dis < t.tiDistance) {
				t.tiGameObject = go;
				t.tiCollider = col;
				t.tiDistance = dis;
				t.tiTrigger = box;
			}	
		}
		else {
			t.tiGameObject = go;
			t.tiCollider = col;
			t.tiDistance = dis;
			t.tiTrigger = box;
		}
	}
    //---------------------------------------------------------

    //---------------------------------------------------------
    public void RegisterThreat(ThreatRegion region, GameObject go, Collider col, Collider trig) {
		// The region indexes the slot directly, so each region keeps its own nearest car.
		if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) { return; }
		
		GI_RaceDriverAIThreatInfo t = Threats[(int)region];
		
		BoxCollider box = (BoxCollider)trig;
		if (box == null) { return; }
		
		Vector3 carPos = MyCar.GetPosition();
		Vector3 applicableCorner = Vector3.zero;
		
		// The reference point is the trigger face nearest the car. For long range, it is the rear
		// face: center z 60 minus half of 120 puts it at the car's origin. For left, it is the
		// inner face: -7 plus half of 12 is -1. The right and other regions use the mirror, +1.
		if (region == ThreatRegion.LongRange) {
			applicableCorner = box.bounds.center - (box.transform.forward*(box.size.z*0.5f));
		}
		else if (region == ThreatRegion.Left) {
			applicableCorner = box.bounds.center + (box.transform.right*(box.size.x*0.5f));
		}
		else { applicableCorner = box.bounds.center - (box.transform.right*(box.size.x*0.5f)); }
		
		// Moved to the car's height so the distance is measured across the ground.
		applicableCorner.y = carPos.y;
		
		// The other collider's bounds point nearest this car. Its distance to the reference face
		// ranks threats within a region.
		Vector3 closestContact = col.ClosestPointOnBounds(carPos);
	
		if (t.tiGameObject != null) {
			float closestDis = Vector3.Distance(closestContact, applicableCorner);
			if (closestDis < t.tiDistance) {
				t.tiGameObject = go;
				t.tiCollider = col;
				t.tiDistance = closestDis;
				t.tiTrigger = box;
				t.tiContact = closestContact;
			}
		}
		else {
			t.tiGameObject = go;
			t.tiCollider = col;
			t.tiDistance = Vector3.Distance(closestContact, applicableCorner);
			t.tiTrigger = box;
			t.tiContact = closestContact;
		}
		
		// Check for front Space Objects
		if (region == ThreatRegion.Left || region == ThreatRegion.Right) {
			// Marks a car on our left or right that is slightly ahead, 0 to 6 units forward and
			// more than 4 units to the side. Such a car blocks avoidance on that side and steering
			// toward it.
			Transform goTransform = go.transform;
			// Both distances are projections of the gap to our current interface onto the track
			// direction, so a smaller value means further along the track.
			float mydis = Vector3.Dot(CurrentTarget.Position-MyTransform.position, TrackData.Direction);
			float otherdis = Vector3.Dot(CurrentTarget.Position-goTransform.position, TrackData.Direction);
			Vector3 localPos = MyTransform.InverseTransformPoint(goTransform.position);
			
			if (otherdis < mydis && localPos.z > 0 && localPos.z < 6.0f && Mathf.Abs(localPos.x) > 4.0f) {
				// We're in
				if (t.tiClosestFrontSpaceObject == null) {
					t.tiClosestFrontSpaceObject = go;
					t.tiClosestFrontSpaceObjectLocalZ = localPos.z;
				}
				else if (localPos.z < t.tiClosestFrontSpaceObjectLocalZ) {
					t.tiClosestFrontSpaceObject = go;
					t.tiClosestFrontSpaceObjectLocalZ = localPos.z;
				}	
			}
		}
	}	
	//---------------------------------------------------------

	//---------------------------------------------------------
	void FixedUpdate() {		
		// Runs once per physics step in four stages. It updates the track position and base target
		// speed, steers around a long range threat or handles lane traffic, and slows for the
		// front car. Then it applies overrides and damage, eases throttle and steering, and clears
		// the per-step data.
		bool productiveLaneChange = false;
		bool flipped = false;
		bool disableRight  = false;
		bool disableLeft   = false;

		// The check includes the current status, so once Disconnected the controller stays that
		// way.
		if (TrackManager == null || ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) {
			ConnectionStatus = GI_RaceDriverController_ConnectionStatus.Disconnected;

			return;
		}
	
		// Sets NavMode directly instead of through SetNavigationMode, forcing Recovery, and drops
		// the overrides so none are left over when driving resumes.
		if (!Active || RetiredFromRace || ResettingCar) {
			Throttle = 0;
			Steering = 0;
			NavMode = GI_RaceDriverNavigationMode.Recovery;
			InterestObjects.Clear();
			SetMinimumSpeed(-1);
			SetTargetSpeedOverride(-1);
			return;
		}
		
		CurrentPosition = MyCar.GetPosition();
		CurrentSpeed	= MyCar.GetCurrentMPH();
		float steeringHealth, engineHealth, brakingHealth;
		// Health values are compared later against 25, 50, 75 and 100, so they are treated as
		// percentages.
		MyCar.GetHealth( out steeringHealth, out engineHealth, out brakingHealth );

		GI_RaceTrackManager_RaceStatus RaceStatus = TrackManager.GetRaceStatus();
		isBraking      = false;
		// Cleared before GetRoadAheadPosition fills them again by reference.
		mergeInProgress = false;
		mergeAheadDistance = 0;
		
		// Lane change counters advance only while racing. Time.deltaTime inside FixedUpdate gives
		// the fixed step length.
		if (RaceStatus == GI_RaceTrackManager_RaceStatus.Racing) {
			LaneChangeDecisionCounter += 1;
			LaneChangeInterpolator += Time.deltaTime;
		}	
			
		// Every later stage in this method runs only during Racing. Outside it, the outputs are
		// zeroed and the per-step data is dropped.
		if (RaceStatus != GI_RaceTrackManager_RaceStatus.Racing) {
			Throttle = 0;
			Steering = 0;
			SetMinimumSpeed(-1);
			SetTargetSpeedOverride(-1);
			InterestObjects.Clear();
            LaneInfo.Clear();
			return;
		}
		
		// Update Kinematics
		UpdateTrackPosition();
		TrackManager.GetTrackData(CurrentInterfaceNum, MyTransform, ref TrackData);
		
		// Compute the Target Speed
		TempRLN = CurrentTarget.GetMatchingRaceLineNodeIndex(CurrRLN);

		GI_RaceTrackManager_RaceLineNode tarNode = CurrentTarget.RaceLineNodes[TempRLN];

		// Changes CurrentTargetSpeed only while the car is within the interface's radius of the
		// node. Elsewhere the last value is kept.
		ComputeTargetSpeed(tarNode);		
		
		if (RaceStatus == GI_RaceTrackManager_RaceStatus.Countdown ||
			RaceStatus == GI_RaceTrackManager_RaceStatus.GetReady) {
			TargetSpeed = 0;
		} else {
			TargetSpeed = CurrentTargetSpeed;
		}
		
		// A car that has finished keeps driving at half its computed speed.
		if (FinishedRace) {
			TargetSpeed *= 0.5f;
		}
		
		float roadAheadDis = Mathf.Clamp(CurrentSpeed * PredictionSpeedRatio, MinPredictionDistance, MaxPredictionDistance);
		
		// The blend factor is the lane change progress. For example, 0.4 s into a change with a
		// duration of 1 s, the road-ahead point is 40 percent of the way from PrevRLN to TempRLN.
		// The call also fills mergeInProgress and mergeAheadDistance.
		Vector3 roadAheadPos = TrackManager.GetRoadAheadPosition(CurrentInterfaceNum, TempRLN, PrevRLN,
			Mathf.Clamp01(LaneChangeInterpolator / LaneChangeDuration),
			CurrentPosition, roadAheadDis, ref mergeInProgress, 150, ref mergeAheadDistance);
		
		// The merge trigger feeds RegisterFrontThreat only while a merge is under way.
		if (mergeInProgress) {
			MergeAITrigger.SetActive(true);
		}
		else {
			MergeAITrigger.SetActive(false);
		}

		// The default steering aim. Avoidance below may replace it with a point beside a threat.
		VectorToTarget = roadAheadPos - CurrentPosition;
		
		if (TrackManager.GetRaceStatus() == GI_RaceTrackManager_RaceStatus.Racing) {
			GameFrameCounter++;

			// Both vectors stay flat, with y 0, so the dot products below compare headings only in
			// the horizontal plane.
			ForwardVector2D.x = MyTransform.forward.x;
			ForwardVector2D.z = MyTransform.forward.z;
			ForwardVector2D.Normalize(); // don't create new instance of vector
			VelocityVector2D.x = MyRigidBody.velocity.x;
			VelocityVector2D.z = MyRigidBody.velocity.z;
			
			// routd is the cosine between heading and the interface direction, and vrotd is the
			// cosine between travel direction and it. A car at rest normalizes to a zero vector,
			// so vrotd is 0.
			var routd = Vector3.Dot(ForwardVector2D, CurrentTargetLook2D);
			var vrotd = Vector3.Dot(VelocityVector2D.normalized, CurrentTargetLook2D);
			
			// Base speed used to detect if we are stuck
			float baseSpeed = Mathf.Min(CurrentTarget.RaceLineNodes[0].Speed, PreviousTarget.RaceLineNodes[0].Speed) / 4;
			// CarSpeedSum / CarCount is a float division, so zero nearby cars gives NaN, not an
			// exception; Mathf.Min then keeps the node-based speed.
			baseSpeed = Mathf.Min(LaneInfo.CarSpeedSum / LaneInfo.CarCount / 4, baseSpeed);
					
			#region
			// Recovery checks (if pointing wrong way, car is stuck or 
			// in a crash, etc.. put into recovery mode) 
			if (NavMode != GI_RaceDriverNavigationMode.Recovery) {		
				// Recovery only starts with the gear engaged, no speed override set, and after
				// more than 500 racing steps.
				if (GetGearStatus() == GI_RaceDriverController_GearStatus.Engaged &&  
				    MinimumSpeed == -1 && TargetSpeedOverride == -1) {
					if (GameFrameCounter > 500) {
						bool DoRecover = false;
						
						// The first matching cause wins: pointing too far from the track
						// direction, or moving backwards or not at all (vrotd 0 or less).
						if (routd < 0.25881f) {
							DoRecover = true;
						}
						else if (vrotd <= 0.0f) {
							// A car at rest also ends up here, since its vrotd is 0.
							DoRecover = true; 
						}
						else if (Threats[(int)ThreatRegion.Front].tiGameObject == null) {
							// Are we stuck?
							if (CurrentSpeed <= baseSpeed && NavMode != GI_RaceDriverNavigationMode.SpeedAveraging) {
								// Without a car in front, being at or below baseSpeed counts as
								// stuck. Speed averaging is exempt because it deliberately follows
								// slow traffic.
								DoRecover = true;
							}
						}
						else if (Threats[(int)ThreatRegion.Front].tiDistance < 5 && CurrentSpeed < 5) {
							// With a car in front, recovery starts only when it is under 5 units
							// away and both cars are under 5 mph.
							Car frontCar = Threats[(int)ThreatRegion.Front].tiGameObject.GetComponent<Car>();
							if (frontCar.GetCurrentMPH() < 5) {
								DoRecover = true;
							}
						}

						if (DoRecover) {
							ActivateRecoveryMode(true);
							CrashTimer = 0;
						}
					}
				}
			}
			else {
				// If we are driving the right way and our speed is high enough.. exit recovery
				if ((routd >= 0.25881f && vrotd >= 0.0f && CurrentSpeed > baseSpeed) || 
					(MinimumSpeed != -1 || TargetSpeedOverride != -1)) {				
						// Leaves recovery once the car faces and travels along the track above
						// baseSpeed, or as soon as any override is set.
						ActivateRecoveryMode(false);
						CrashTimer = 0;
				}
					
				RecoveryTimer += Time.deltaTime;
				CrashTimer += Time.deltaTime;
				
				// Last ditch rescue!
				if (CrashTimer > 20) {
					// After 20 seconds in recovery: a car below 75 percent mean health that has
					// not finished retires; otherwise it is reset. Either path sets a flag that
					// makes later steps return early, so this runs once.
					float meanConditionPercent = (steeringHealth + engineHealth + brakingHealth) / 3.0f;
					
					if (meanConditionPercent < 75 && !FinishedRace) {
						RetireFromRace();
					} else {
						StartCoroutine (ResetCar ());
					}
				}

				// Reverse lasts 35 percent of a step's time; a forward step that moved less than 5
				// units (a squared distance under 25) switches back to reverse.
				if (RecoveryDriveMode == GI_RaceDriverRecoveryDriveMode.Reverse && RecoveryTimer > (RecoveryStepMaxDuration*0.35f)) {
					RecoveryDriveMode = GI_RaceDriverRecoveryDriveMode.Forward;
					RecoveryTimer = 0;
					RecoveryStepStartPosition = MyTransform.position;
				}
				else if (RecoveryTimer > RecoveryStepMaxDuration) {
					Vector3 RecoveryStepPositionChange = RecoveryStepStartPosition - MyTransform.position;
					
					if (RecoveryStepPositionChange.sqrMagnitude < 25.0f) {
						RecoveryDriveMode = GI_RaceDriverRecoveryDriveMode.Reverse;
					}

					RecoveryTimer = 0;
					RecoveryStepStartPosition = MyTransform.position;
				}
			}
	        #endregion
			
			// Threat handling and speed cuts apply only outside recovery.
			if (NavMode != GI_RaceDriverNavigationMode.Recovery) {		

				// Check to see if we need to avoid an imminent collision
				// - Long Range Threat Priority
				// - If the threat has a static threat to his left and right, then try to squeeze past
				// - 		slow down if avoidance not possible
				if (Threats[(int)ThreatRegion.LongRange].tiGameObject != null) {
					// A one-bit layer mask so the sphere casts below hit only cars.
					int carLayer = 1 << LayerMask.NameToLayer("Car");
					float weight = 1.0f;
					// The threat's collider bounds are in world space. localCollider gives the
					// threat's side relative to this car.
					Bounds colliderBound = Threats[(int)ThreatRegion.LongRange].tiCollider.bounds;
					
					Vector3 localCollider = MyTransform.InverseTransformPoint(colliderBound.center);
					
					// Compute threat bearing
					int threatTrackInterfaceNum = Threats[(int)ThreatRegion.LongRange].tiGameObject.GetComponent<GI_RaceDriverAbstractController>().GetCurrentTarget();
					
					// The threat's own interface and track data give the wall planes around it.
					// The returned flag goes to GetApproachVector, where it swaps which wall each
					// side offsets from.
					flipped = TrackManager.GetTrackData(threatTrackInterfaceNum, Threats[(int)ThreatRegion.LongRange].tiGameObject.transform, ref ThreatTrackData, MyTransform);
					
					// This is my approach to compute the weight of the obstruction
					// based on how big it is and the space we have around it
					float ldis = Vector3.Dot(ThreatTrackData.LeftWallPlane.normal, colliderBound.center) - ThreatTrackData.LeftWallPlane.distance;
					float rdis = Vector3.Dot(ThreatTrackData.RightWallPlane.normal, colliderBound.center) - ThreatTrackData.RightWallPlane.distance;
					
					if (ldis >= 0 && rdis >= 0) {
						// The trick here to find the available space is to try winding between the bounds of the collider
						
						// Left-most closest bounds
						float tmpdis = float.PositiveInfinity;
						Vector3 LTBTopLeft, LTBTopRight, LTBBottomLeft, LTBBottomRight;
						// Projects the threat center onto the left wall. The gap is the distance
						// from that wall point to the nearest of the four bounds corners, taken at
						// center height.
						Vector3 tCi = colliderBound.center - (ThreatTrackData.LeftWallPlane.normal * ldis);
						LTBTopLeft = new Vector3(colliderBound.min.x, colliderBound.center.y, colliderBound.max.z);
						LTBTopRight = new Vector3(colliderBound.max.x, colliderBound.center.y, colliderBound.max.z);
						LTBBottomRight = new Vector3(colliderBound.max.x, colliderBound.center.y, colliderBound.min.z);
						LTBBottomLeft = new Vector3(colliderBound.min.x, colliderBound.center.y, colliderBound.min.z);
						float LTLdis = Vector3.SqrMagnitude(tCi - LTBTopLeft);
						float LTRdis = Vector3.SqrMagnitude(tCi - LTBTopRight);
						float LBRdis = Vector3.SqrMagnitude(tCi - LTBBottomRight);
						float LBLdis = Vector3.SqrMagnitude(tCi - LTBBottomLeft);
						tmpdis = LTLdis;
						if (LTRdis < tmpdis) { tmpdis = LTRdis; }
						if (LBRdis < tmpdis) { tmpdis = LBRdis; }
						if (LBLdis < tmpdis) { tmpdis = LBLdis; }
						tmpdis = Mathf.Sqrt(tmpdis);
						float gapLeft = tmpdis;
						
						// Right-most closest bounds
						tmpdis = float.PositiveInfinity;
						// Same measurement against the right wall, reusing the four corners.
						tCi = colliderBound.center - (ThreatTrackData.RightWallPlane.normal*rdis);
						float RTLdis = Vector3.SqrMagnitude(tCi - LTBTopLeft);
						float RTRdis = Vector3.SqrMagnitude(tCi - LTBTopRight);
						float RBRdis = Vector3.SqrMagnitude(tCi - LTBBottomRight);
						float RBLdis = Vector3.SqrMagnitude(tCi - LTBBottomLeft);
						
						tmpdis = RTLdis;
						if (RTRdis < tmpdis) { tmpdis = RTRdis; }
						if (RBRdis < tmpdis) { tmpdis = RBRdis; }
						if (RBLdis < tmpdis) { tmpdis = RBLdis; }
						tmpdis = Mathf.Sqrt(tmpdis);
						
						float gapRight = tmpdis;
						
						// If we have clearance issues
						bool evalLeft = true;
						// A side is ruled out when its gap is narrower than AvoidanceWidth or a
						// car sits just ahead beside us on that side.
						bool evalRight = true;
						
						if (gapLeft < AvoidanceWidth || 
						    Threats[(int)ThreatRegion.Left].tiClosestFrontSpaceObject != null) {
							evalLeft = false;
						}
						
						if (gapRight < AvoidanceWidth ||
						    Threats[(int)ThreatRegion.Right].tiClosestFrontSpaceObject != null) {
							evalRight = false;
						}
						
						// If we need to avoid the object we have a few options
						if (evalLeft && evalRight) {
							// Each target sits half its gap in from its wall, since the wall point
							// is center - normal × distance.
							Vector3 target2 = colliderBound.center - (ThreatTrackData.RightWallPlane.normal * (rdis - (gapRight*0.5f)));
							Vector3 target1 = colliderBound.center - (ThreatTrackData.LeftWallPlane.normal * (ldis - (gapLeft*0.5f)));
							
							// Each cross product magnitude is the sine of the turn needed to reach
							// that target.
							float cdif1 = Vector3.Cross(MyTransform.forward, (target1 - CurrentPosition).normalized).magnitude;
							float cdif2 = Vector3.Cross(MyTransform.forward, (target2 - CurrentPosition).normalized).magnitude;

							// A negative optWeight picks the left target and a positive one picks
							// the right. For example, gapLeft 3 and gapRight 6 add (6 - 3) / 6 × 5
							// = 2.5 toward the right, and a larger turn to the left target adds
							// twice its sine toward the right.
							float optWeight = 0.0f;
							optWeight -= cdif2*2.0f;
							optWeight += cdif1*2.0f;
							optWeight += ((TrackData.LeftWallDistance - TrackData.RightWallDistance) / Mathf.Max(TrackData.LeftWallDistance, TrackData.RightWallDistance)) * 0.5f;
							optWeight += ((gapRight - gapLeft) / Mathf.Max(gapLeft, gapRight)) * 5.0f;
							
							// A threat on our right side (positive local x) tips the choice 0.5
							// toward the left.
							if (localCollider.x > 0)
								optWeight -= 0.5f;
							else
								optWeight += 0.5f;
								
							// Casts a 1.5-radius sphere 10 units along the threat's track
							// direction from each target. Each car hit counts 10 - distance
							// against that side, so a hit at 2 adds 8. Every hit also raises
							// weight by distance / 10.
							RaycastHit[] hits = Physics.SphereCastAll(target1, 1.5f, ThreatTrackData.Direction, 10, carLayer);
							RaycastHit[] hits2 = Physics.SphereCastAll(target2, 1.5f, ThreatTrackData.Direction, 10, carLayer);
							
							foreach (RaycastHit hit in hits) {
								optWeight += 10-hit.distance;
								weight += (hit.distance/10);
							}
							
							foreach (RaycastHit hit in hits2) {
								optWeight -= 10-hit.distance;
								weight += (hit.distance/10);
							}
							
							if (optWeight < 0) {
								// Aims at a point half of the straight distance along a path that
								// hugs the chosen wall.
								target1 = GetApproachVector(target1, threatTrackInterfaceNum, Vector3.Distance(CurrentPosition, target1)/2, true, gapLeft, flipped);
								VectorToTarget = target1 - CurrentPosition;
				
								productiveLaneChange = true;
							}
							else {
								target2 = GetApproachVector(target2, threatTrackInterfaceNum, Vector3.Distance(CurrentPosition, target2)/2, false, gapRight, flipped);
								VectorToTarget = target2 - CurrentPosition;
				
								productiveLaneChange = true;
							}
						}
						else if (evalLeft) {
							// With one side open, weight starts at 1 and drops to the nearest
							// hit's distance / 10, so a car 3 units past the target gives 0.3.
							Vector3 target1 = colliderBound.center - (ThreatTrackData.LeftWallPlane.normal * (ldis - (gapLeft*0.5f)));
							
							
							RaycastHit[] hits = Physics.SphereCastAll(target1, 1.5f, ThreatTrackData.Direction, 10, carLayer);
							
							foreach (RaycastHit hit in hits) {
								float space = (hit.distance/10);
								if (space < weight)
									weight = (hit.distance/10);
							}
							
							target1 = GetApproachVector(target1, threatTrackInterfaceNum, Vector3.Distance(CurrentPosition, target1)/2, true, gapLeft, flipped);
							VectorToTarget = target1 - CurrentPosition;
							
							productiveLaneChange = true;
						}
						else if (evalRight) {
							Vector3 target2 = colliderBound.center - (ThreatTrackData.RightWallPlane.normal * (rdis - (gapRight*0.5f)));
							
							RaycastHit[] hits2 = Physics.SphereCastAll(target2, 1.5f, ThreatTrackData.Direction, 10, carLayer);
							
							foreach (RaycastHit hit in hits2) {
								float space = (hit.distance/10);
								if (space < weight)
									weight = (hit.distance/10);
							}
							
							target2 = GetApproachVector(target2, threatTrackInterfaceNum, Vector3.Distance(CurrentPosition, target2)/2, false, gapRight, flipped);
							VectorToTarget = target2 - CurrentPosition;
							
							productiveLaneChange = true;
						}
						else {
							bool clearWeight = true;
							
							if (gapLeft > gapRight && Threats[(int)ThreatRegion.Left].tiClosestFrontSpaceObject == null) {
								// The chance of trying the wider gap is gap / AvoidanceWidth. Left
								// needs a ratio above 0.25 and right above 0.6. For example, a
								// 1.25 gap with width 2.5 is tried on half of the steps on the
								// left and never on the right.
								float avoidanceRatio = gapLeft/AvoidanceWidth; 
								
								if (Random.value < avoidanceRatio && avoidanceRatio > 0.25f) {

									Vector3 target1 = colliderBound.center - (ThreatTrackData.LeftWallPlane.normal * (ldis - (gapLeft*0.5f)));
										
									RaycastHit[] hits = Physics.SphereCastAll(target1, 1.5f, ThreatTrackData.Direction, 10, carLayer);
										
									foreach (RaycastHit hit in hits) {
										float space = (hit.distance/10);
										if (space < weight)
											weight = (hit.distance/10);
									}									

									target1 = GetApproachVector(target1, threatTrackInterfaceNum, Vector3.Distance(CurrentPosition, target1)/2, true, gapLeft, flipped);
									VectorToTarget = target1 - CurrentPosition;
									
									clearWeight = false;
									productiveLaneChange = true;
								}
							}
							else if (Threats[(int)ThreatRegion.Right].tiClosestFrontSpaceObject == null) {
								// Reached whenever the left gap is not both wider and clear, so
								// right is tried even when it is the narrower gap.
								float avoidanceRatio = gapRight/AvoidanceWidth;
								
								if (Random.value < avoidanceRatio && avoidanceRatio > 0.6f) {								

									Vector3 target2 = colliderBound.center - (ThreatTrackData.RightWallPlane.normal * (rdis - (gapRight*0.5f)));
										
									RaycastHit[] hits2 = Physics.SphereCastAll(target2, 1.5f, ThreatTrackData.Direction, 10, carLayer);
										
									foreach (RaycastHit hit in hits2) {
										float space = (hit.distance/10);
										if (space < weight)
											weight = (hit.distance/10);
									}									

									target2 = GetApproachVector(target2, threatTrackInterfaceNum, Vector3.Distance(CurrentPosition, target2)/2, false, gapRight, flipped);
									VectorToTarget = target2 - CurrentPosition;

									clearWeight = false;
									productiveLaneChange = true;
								}
							}
							
							// No way past was taken this step, so the weight becomes 0 and the
							// speed cut below drives the target to its floor.
							if (clearWeight) {
								weight = 0;
							}
						}
						
						// Keeps a real weight within 0.1..1, leaving 0 untouched.
						if (weight != 0)
							weight = Mathf.Clamp(weight, 0.1f, 1.0f);

						// Slow down if necessary for long range vehicle detection
						if (Threats[(int)ThreatRegion.LongRange].tiDistance < 100) {
							// Within 100 units, the target is CurrentTargetSpeed × clamp(distance
							// / 50, 0.3, 1) × heading alignment × 0.7 × weight, floored at 5 mph.
							// The threat's own forward speed is then added. For example, 120 mph
							// at 25 units with weight 1 gives 120 × 0.5 × 0.7 = 42, plus 30 for a
							// threat doing 30 mph, for a total of 72.
							TargetSpeed = 
								CurrentTargetSpeed * 
								(
									(Mathf.Clamp(Threats[(int)ThreatRegion.LongRange].tiDistance / 50, 0.3f, 1.0f) * 
									 	Mathf.Clamp01(Vector3.Dot(MyTransform.forward, VectorToTarget.normalized)) * 
										(weight*0.7f))
								);
							
							TargetSpeed  =  Mathf.Clamp(TargetSpeed, 5, CurrentTargetSpeed);

							TargetSpeed += Mathf.Clamp(Vector3.Dot(Threats[(int)ThreatRegion.LongRange].tiGameObject.rigidbody.velocity, MyTransform.forward) * GI_Math.MPSTOMPH, 
								0, CurrentTargetSpeed);
						}
						
						// Cars alongside block steering toward their side for this step.
						if (Threats[(int)ThreatRegion.Right].tiGameObject != null) {
							disableRight = true;
						}	
						
						if (Threats[(int)ThreatRegion.Left].tiGameObject != null) {
							disableLeft = true;
						}
						
						// update our threshold for being near this car again
						CurrRLN = TempRLN = PrevRLN = TrackManager.GetClosestRaceLine(CurrentInterfaceNum, MyTransform.position);
						// With all three race line indices snapped to the closest line, zeroing
						// the counter and setting the interpolator to 1 keep the car on that line
						// with no blend and postpone voluntary lane changes.
						LaneChangeDecisionCounter = 0;

						// Lock us into this race line for a bit
						LaneChangeInterpolator = 1.0f;
					}
				}
				
				// Regular traffic handling runs only when no avoidance move was chosen this step.
				if (!productiveLaneChange) {
	                // SpeedAveraging Check
	                if (NavMode == GI_RaceDriverNavigationMode.SpeedAveraging && LaneInfo.CarCount > 0) {
						// Speed averaging caps the target at the mean forward speed of cars within
						// 200 units.
						float spdAvg = LaneInfo.CarSpeedSum / LaneInfo.CarCount;
	                    if (spdAvg < TargetSpeed) {
							TargetSpeed = spdAvg;
							if (TargetSpeed < 0) {
								TargetSpeed = 0;
							}				
						}				
					}
					
					Transform tF;
					float curDist;
					// Tracks the interest object ahead with the earliest sweep contact, among
					// those nearer than the previous best.
					float closestDist = 999999;
					Vector3 closestVel = Vector3.zero;
					bool closestIntersect = false;
					float closestStraight = 999999;
					GameObject closestGO = null;
					// regular cars are accounted for elsewhere
					//	but hard for ray tracing to account for angles due to speed
					Vector3 lpara = MyRigidBody.velocity; lpara.y = 0f;
					// This car's swept path runs from one unit behind its position to where one
					// second of flat velocity takes it.
					Vector3 p1 = MyTransform.position - MyTransform.forward;
					Vector3 p2 = MyTransform.position+lpara;
					p1.y = p2.y = 0f;
					// Only objects in front (positive dot with forward) are swept. Each uses the
					// same path shape built from its own rigidbody velocity, and both spheres have
					// radius 1.5.
					foreach (GI_RaceDriverAIThreatInfo t in InterestObjects) {
				   		tF = t.tiGameObject.transform;
				   		if (Vector3.Dot(MyTransform.forward, (tF.position - MyTransform.position)) > 0) {
							curDist = Vector3.Distance(tF.position, MyTransform.position);
				   			if (curDist < closestDist) {
								Vector3 l2para = t.tiCollider.attachedRigidbody.velocity; l2para.y = 0f;
								Vector3 m1 = tF.position-tF.forward;
								Vector3 m2 = tF.position+l2para;
								m1.y = m2.y = 0f;
								float contactStart = 1f;
								float contactEnd = 1f;
								// A hit counts only when contactStart is non-negative and earlier
								// than the best found so far.
								if (GI_Math.SphereSweepSphere(1.5f, p1, p2, 1.5f, m1, m2, ref contactStart, ref contactEnd) && contactStart >= 0 && contactStart < closestStraight)
								{
									closestIntersect = true;
									closestStraight = contactStart;
									closestVel.x = l2para.x;
									closestVel.y = l2para.y;
									closestVel.z = l2para.z;
									closestGO = t.tiGameObject;
									closestDist = curDist;
								}
							}
						}
					}

					if(closestIntersect)
					{
						// xp scales this car's speed by the contact value. The closing speed cut
						// fades out as xp approaches 70.
						float xp = (MyRigidBody.velocity * closestStraight).magnitude;
						float rdot = Vector3.Dot(MyTransform.forward, MyRigidBody.velocity);
						// Applies only while moving forward faster than 1 unit per second and
						// closing on the object. For example, a 20 mph closing speed with xp 35
						// cuts the target by 10.
						if (rdot > 1f) {
							Rigidbody tBR = closestGO.rigidbody;
							float orxdot = Vector3.Dot(MyTransform.forward, tBR.velocity);
							float velAd = (rdot - orxdot)*GI_Math.MPSTOMPH;
							if (velAd > 0) {
								float frp = 1f-(Mathf.Clamp01(xp/(70f)));
								TargetSpeed -= velAd*frp;
								if (TargetSpeed < 0) {
									TargetSpeed = 0;
								}
							}
						}
					}
					
					// Front Space Friend Avoidance Check
					if (Threats[(int)ThreatRegion.Left].tiGameObject != null) {
						// A car on the left matters here only if it is on our matched race line
						// and above 10 mph.
						Transform goTransform = Threats[(int)ThreatRegion.Left].tiGameObject.transform;
						GI_RaceDriverAbstractController sideDriver = Threats[(int)ThreatRegion.Left].tiGameObject.GetComponent<GI_RaceDriverAbstractController>();
						Car sideCar = Threats[(int)ThreatRegion.Left].tiGameObject.GetComponent<Car>();
						Vector3 localPos = MyTransform.InverseTransformPoint(goTransform.position);
						
						// Determine if we are ahead of this AI or not
						float mydis = Vector3.Dot(CurrentTarget.Position-MyTransform.position, TrackData.Direction);
						float otherdis = Vector3.Dot(CurrentTarget.Position-goTransform.position, TrackData.Direction);
						
						// Ahead along the track and 0 to 30 units forward: the target drops by
						// (target - its speed / 4) × (1 - z / 30). For example, target 100 and a
						// 80 mph car at z 15 give 80 × 0.5 = 40 off, leaving 60.
						if (sideDriver.GetCurrentRaceLine() == TempRLN && sideCar.GetCurrentMPH() > 10) {
							// Check to see if car is ahead in front space volume
							if (otherdis < mydis) {
								if (localPos.z > 0 && localPos.z < 30 && 
									Mathf.Abs(localPos.x) > 4) {
									
									// adjust speed
									float SpeedDif = sideCar.GetCurrentMPH();
									if (SpeedDif < TargetSpeed) {
										SpeedDif = TargetSpeed - SpeedDif/4;
										float dpos = (1-Mathf.Clamp01(localPos.z / 30));
										TargetSpeed -= SpeedDif*dpos;
										if (TargetSpeed < 0) {
											TargetSpeed = 0;
										}
									}				
								}
							}
							// Check to see if we just had a carspot + left back volume
							else {
								// A car just behind our center, within 0.3 units, on the left
								// blocks left steering.
								if (localPos.z > -0.3f && localPos.z < 0 && 
									Mathf.Abs(localPos.x) > 4) {
									disableLeft = true;	
								}
							}
						}
					}
					else {
						// Check for legal lane changes if needed
						int newLane = -1;
						// With no car on the left, a merge moves one race line left once the
						// previous change has finished.
						if (mergeInProgress && LaneChangeDecisionCounter > 0 && LaneChangeInterpolator >= 1.0f) {
							// Move one race line to the left while merging
							newLane = TrackManager.GetNextLeftRaceLineNode(CurrentInterfaceNum, TempRLN);
							if (newLane != -1 && newLane != CurrRLN) {
								// The old matched line becomes the blend source, and zeroing the
								// interpolator restarts the blend toward the new line.
								PrevRLN = TempRLN;
								TempRLN = CurrRLN = newLane;
								LaneChangeDecisionCounter = 0;
								LaneChangeInterpolator = 0;
							}
						}
					}
					
					// Mirror of the left-side check, for a car on the right.
					if (Threats[(int)ThreatRegion.Right].tiGameObject != null) {
						Transform goTransform = Threats[(int)ThreatRegion.Right].tiGameObject.transform;
						GI_RaceDriverAbstractController sideDriver = Threats[(int)ThreatRegion.Right].tiGameObject.GetComponent<GI_RaceDriverAbstractController>();
						Vector3 localPos = MyTransform.InverseTransformPoint(goTransform.position);
						Car sideCar = Threats[(int)ThreatRegion.Right].tiGameObject.GetComponent<Car>();
						
						// Determine if we are ahead of this AI or not
						float mydis = Vector3.Dot(CurrentTarget.Position-MyTransform.position, TrackData.Direction);
						float otherdis = Vector3.Dot(CurrentTarget.Position-goTransform.position, TrackData.Direction);

						if (sideDriver.GetCurrentRaceLine() == TempRLN && sideCar.GetCurrentMPH() > 10) {
							// Check to see if car is ahead in front space volume
							if (otherdis < mydis) {
								if (localPos.z > 0 && localPos.z < 30 && 
									Mathf.Abs(localPos.x) > 4) {
									
									// adjust speed
									float SpeedDif = sideCar.GetCurrentMPH();
									if (SpeedDif < TargetSpeed) {
										SpeedDif = TargetSpeed - SpeedDif/4;
										float dpos = (1-Mathf.Clamp01(localPos.z / 30));
										TargetSpeed -= SpeedDif*dpos;
										if (TargetSpeed < 0) {
											TargetSpeed = 0;
										}
									}				
								}
							}
							// Check to see if we just had a carspot + right back volume
							else {
								if (localPos.z > -0.3f && localPos.z < 0 && 
									Mathf.Abs(localPos.x) > 4) {
									disableRight = true;	
								}
							}
						}
					}
					
					// A voluntary lane change needs more than one race line, a finished previous
					// change, enough steps at this skill, and no merge.
					if (CurrentTarget.RaceLineNodes.Count != 1) {
						if (LaneChangeInterpolator >= 1.0f && LaneChangeDecisionCounter > (1000 - SkillLevel * 100) && !mergeInProgress) 
						{
							// Lane hunting starts only when some car was recorded on our own line
							// this step.
							if (LaneInfo.Distance[TempRLN] != Mathf.Infinity) {
								
								// Scans outward to the right, then to the left, for a line whose
								// nearest car is faster than the best so far, or an empty line.
								// The first empty line ends the search. The best speed carries
								// over from the right scan into the left one.
								int bestRaceLine = TempRLN;
								float spd = LaneInfo.Speed[bestRaceLine];
								int newBaseRL = -1;
								// check to ensure we checked this line even though base is not infinity right away
								bool overrideStr = false;
								// A side is scanned only when no car is alongside on that side.
								if (Threats[(int)ThreatRegion.Right].tiGameObject == null) {
									newBaseRL = TempRLN;
									while (true)
									{
										newBaseRL = TrackManager.GetNextRightRaceLineNode(CurrentInterfaceNum, newBaseRL);
										if(newBaseRL == -1) {
											break;	
										}
										
										if (LaneInfo.Speed[newBaseRL] > spd || 
											LaneInfo.Distance[newBaseRL] == Mathf.Infinity) {
											bestRaceLine = newBaseRL;
											spd = LaneInfo.Speed[newBaseRL];
											if (LaneInfo.Distance[newBaseRL] == Mathf.Infinity) {
												// Empty race line found - leave loop
												overrideStr = true;
												break;
											}
										}
									}
								}

								if (Threats[(int)ThreatRegion.Left].tiGameObject == null && !overrideStr) {
									newBaseRL = TempRLN;
									while (true)
									{
										newBaseRL = TrackManager.GetNextLeftRaceLineNode(CurrentInterfaceNum, newBaseRL);
										if(newBaseRL == -1) {
											break;	
										}
										
										if (LaneInfo.Speed[newBaseRL] > spd || 
										    LaneInfo.Distance[newBaseRL] == Mathf.Infinity) {
											bestRaceLine = newBaseRL;
											spd = LaneInfo.Speed[newBaseRL];
											if (LaneInfo.Distance[newBaseRL] == Mathf.Infinity) {
												// Empty race line found - leave loop
												overrideStr = true;
												break;
											}
										}
									}
								}
						
								// Only CurrRLN changes here. TempRLN follows on the next step
								// through GetMatchingRaceLineNodeIndex.
								if (overrideStr || (bestRaceLine != TempRLN && bestRaceLine != -1)) {
									PrevRLN = TempRLN;
									CurrRLN = bestRaceLine;
									LaneChangeDecisionCounter = 0;
									LaneChangeInterpolator = 0;
								}	
							}
						}
					}
				}

				// Slow down for the car directly in front
				if (Threats[(int)ThreatRegion.Front].tiGameObject != null && TargetSpeed > 0.0f) {
					// This runs even after an avoidance move, so a car directly ahead can still
					// slow us.
					Car aiCar = Threats[(int)ThreatRegion.Front].tiGameObject.GetComponent<Car>();
					float carSpeed = aiCar.GetCurrentMPH();
					// A front car slower than a quarter of our speed sets the target to 0.
					if (carSpeed < CurrentSpeed*0.25f) {
						TargetSpeed = 0;
					} else if(carSpeed < TargetSpeed){
						float speedDif = TargetSpeed - carSpeed/1.5f;
						// Closeness is 1 - distance / the trigger's depth, which is 30 for both
						// front and merge boxes. For example, target 100 and a 60 mph car 15 units
						// ahead give (100 - 40) × 0.5 = 30 off, leaving 70.
						float closeness = 1.0f - Mathf.Clamp01(Threats[(int)ThreatRegion.Front].tiDistance / ((BoxCollider)Threats[(int)ThreatRegion.Front].tiTrigger).size.z);
						
						TargetSpeed -= speedDif*closeness;
						
						// Under 5 units from the front car, the target is 0 whatever the speeds.
						if (TargetSpeed <= 0.1f || Threats[(int)ThreatRegion.Front].tiDistance < 5.0f) {
							TargetSpeed = 0;
						}
						
						// Above 30 mph, the target may rise by only 1 per step over the last
						// step's target, unless an avoidance move is active.
						if (TargetSpeed > 30 && PrevSpeed > 30 && TargetSpeed > PrevSpeed) {
							if (!productiveLaneChange) {
								TargetSpeed = PrevSpeed+1;
							}
						}
					}
				}
			}
		}
		
		// Both overrides yield to an avoidance move. The target override also yields to a merge,
		// and it wins over the minimum when both are set.
		if (MinimumSpeed != -1 && TargetSpeed < MinimumSpeed && !productiveLaneChange) {
			TargetSpeed = MinimumSpeed;
		}
		
		if (TargetSpeedOverride != -1 && !mergeInProgress && !productiveLaneChange) {
			TargetSpeed = TargetSpeedOverride;
		}
		
		// Hand Break Override
		if (HandBrakeOverride) {
			// The hand brake flag also puts the steering at full lock below, because braking sets
			// steering to the sign of its target.
			isBraking = true;
		}

		// Damage reductions

		if (steeringHealth < 25) {
			// Health floors of 25 for steering and 50 for braking keep the damage scale from
			// dropping below a third.
			steeringHealth = 25;
		}
		if (brakingHealth < 50) {
			brakingHealth = 50;
		}

		// Damage scales target speed by a 2:1 weighted mean of steering and braking health after
		// the floors, e.g. 25 and 50 give (0.5 + 0.5) / 3, a third of the speed.
		TargetSpeed *= ((steeringHealth / 100) * 2 + brakingHealth / 100) / 3;
		
		float tempThrottle;
		// Reverse recovery steps aim for 25 mph and negate the throttle, while forward recovery
		// steps use a fixed 0.55.
		if (NavMode == GI_RaceDriverNavigationMode.Recovery) {
			if (RecoveryDriveMode == GI_RaceDriverRecoveryDriveMode.Reverse) {
				TargetSpeed = 25.0f;
				tempThrottle = CalculateIdealThrottle(CurrentSpeed, TargetSpeed);

				// Flip Throttle
				tempThrottle = -tempThrottle;
			} else {
				tempThrottle = 0.55f;
			}
		} else {
			tempThrottle = CalculateIdealThrottle(CurrentSpeed, TargetSpeed);
		}

		#region
		// Ease the throttle towards the new value
		if (tempThrottle > Throttle) {
			// Throttle rises by 0.05 per step. It falls by 0.2 per step, or jumps straight to a
			// new value below -0.75, and stays put once it is at or below -0.8.
			Throttle += 0.05f;
		}		
		else if (Throttle > tempThrottle) {
			if (Throttle > -0.8f) {
				if (tempThrottle < -0.75f) { // -1 to -0.75
					Throttle = tempThrottle;	
				} else {
					Throttle -= 0.2f;
				}
			}
		}
        #endregion

		// Flattened and normalized so the cross product below depends only on the horizontal
		// angle.
		VectorToTarget.y = 0;
		VectorToTarget.Normalize(); // don't create new vector instance here
		
		Vector3 forward2D = new Vector3(MyTransform.forward.x, 0, MyTransform.forward.z);
		// The magnitude is the sine of the angle to the target. A positive y means the target lies
		// to the right, in Unity's left-handed coordinates.
		Vector3 localSpaceX = Vector3.Cross(forward2D.normalized, (VectorToTarget));
		
		float targetSteering = 0.0f;
		// The gain of 7.5 saturates at a sine of about 0.13 once clamped. For the first 250 steps
		// it is scaled by current mph over top speed converted with MPSTOMPH, so a car at rest
		// starts with no steering.
		if (GameFrameCounter > 250) {
			targetSteering = localSpaceX.magnitude * 7.5f;
		} else {
			targetSteering = localSpaceX.magnitude * 7.5f * (MyCar.GetCurrentMPH() / (MyCar.GetTopSpeed() * GI_Math.MPSTOMPH));
		}
			
		// The turn direction comes from the cross product's y sign, since the magnitude is always
		// positive.
		if (localSpaceX.y < 0) {
			targetSteering = -targetSteering;
		}

        #region
		if (NavMode == GI_RaceDriverNavigationMode.Recovery) {
			Steering = Mathf.Clamp(targetSteering, -1.0f, 1.0f);	
			
			// In reverse, the gain is five times higher and the sign is flipped, because steering
			// acts backwards when reversing.
			if (RecoveryDriveMode == GI_RaceDriverRecoveryDriveMode.Reverse) {
				Steering = Mathf.Clamp(targetSteering*5.0f, -1.0f, 1.0f);
				Steering = -Steering;
			} else {
				Steering = Mathf.Lerp(Steering, Mathf.Clamp(targetSteering, -1.0f, 1.0f), 0.25f);
			}
		} else {
			// Steering eases toward its target at a rate that grows with speed, reaching an
			// instant change at maxSpeedBias mph.
			float maxSpeedlock = Mathf.Min(CurrentSpeed / maxSpeedBias, 1.0f);
			
			// Lerp it out to avoid erroneous lerps
			float tmpSteering = Mathf.Lerp(Steering, Mathf.Clamp(targetSteering, -1.0f, 1.0f), maxSpeedlock);
			
			// Braking requires full lock on the wheel
			if (isBraking) {
				tmpSteering = Mathf.Sign(targetSteering);
			}
			
			// Cars beside us cancel any steering toward their side.
			if (tmpSteering < 0 && disableLeft) {
				tmpSteering = 0;
			}
			else if (tmpSteering > 0 && disableRight) {
				tmpSteering = 0;
			}
			
			// Lane Changes are forced 
			if (productiveLaneChange) {
				// An avoidance move uses the clamped target directly, bypassing easing and the
				// side locks.
				Steering = Mathf.Clamp(targetSteering, -1.0f, 1.0f);
			} else {
				Steering = tmpSteering;
			}
		}
        #endregion

		// Only while racing, each slot is emptied for the next step. tiDistance is left as is but
		// gets overwritten by the first new registration.
		if (TrackManager.GetRaceStatus() == GI_RaceTrackManager_RaceStatus.Racing) {
			for (int i = 0; i < 6; i++) {
				Threats[i].tiGameObject = null; // Must do so we can properly evaluate based on new data
				Threats[i].tiCollider = null;
				Threats[i].tiClosestFrontSpaceObject = null;
			}	
		}
	
		// Clear the per-frame data
		InterestObjects.Clear();
		// LaneInfo starts empty for the next round of RegisterLaneSpeed calls.
		LaneInfo.Clear();
		// Returns to LineFollowing unless in recovery, so SpeedAveraging must be requested again
		// each step.
		SetNavigationMode(GI_RaceDriverNavigationMode.LineFollowing);

		// Saved after all cuts, overrides and damage scaling, for the rate limit behind a front
		// car.
		PrevSpeed = TargetSpeed;
		MinimumSpeed = -1; // Reset
		TargetSpeedOverride = -1; // Reset
		HandBrakeOverride = false;  // Reset
	}
	
	//---------------------------------------------------------
	float CalculateIdealThrottle (float currentSpeed, float targetSpeed) {
        // If we are under the speed limit floor out our throttle
        if (targetSpeed >= currentSpeed) {
			// Below target, throttle grows with the shortfall over 15 mph, or 30 mph below third
			// gear. For example, 10 mph short in fourth gear gives 0.67.
			float diMax = 15.0f;

			if (MyCar.GetCurrentGear() < 3) {
				diMax = 30;
			}
			
			return Mathf.Clamp01((targetSpeed-currentSpeed) / (diMax));
        }
        else {
			// Above target, the car coasts with 0 when within 20 mph of a non-zero target, or when
			// under 5 mph with a zero target.
			if (((currentSpeed-targetSpeed) < 20 && targetSpeed != 0) ||
				(currentSpeed < 5 && targetSpeed == 0)) {
				return 0;
			}
			
			// Otherwise it brakes at 0.015 per mph over target, at full force from about 67 mph
			// over. For example, 100 mph against 40 gives -0.9.
			return -Mathf.Clamp01((currentSpeed-targetSpeed) * 0.015f);
        }
    }
	
	//---------------------------------------------------------
	// Calculates a vector that tries to stay on track while avoiding a specific sides
	public Vector3	GetApproachVector(Vector3 targetPos, int obstructionTargetInterface, float distanceToPreempt, bool left, float space, bool flipped)
	{
		// Walks backwards through the interfaces from the threat's own, building a chain of points
		// offset half the gap inward from the chosen wall. It returns the point distanceToPreempt
		// along that chain from targetPos. For example, with a budget of 20 and links of 8 and
		// then 15, it returns 12 units along the second link.
		if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) {
			return Vector3.zero;
		}

        Vector3 tPos;
		int index = 0;
		float cPre = distanceToPreempt;
		float tDist;
		if (left)
		{
			// Each step moves to the previous interface, wrapping from 0 to the last. When flipped
			// is set, the wall used for each side is swapped.
			for(; index < 250; index++)
			{
				// Get next better interface to work with
				obstructionTargetInterface = (obstructionTargetInterface == 0) ? TrackManager.TrackInterfaces.Count - 1 : obstructionTargetInterface - 1;
				GI_RaceTrackManager_TrackInterface ifa = TrackManager.TrackInterfaces[obstructionTargetInterface];
				
				// Offset target
				if (flipped) {
					tPos = ifa.RightWallNode - (ifa.Right * (space*0.5f));
				} else {
					tPos = ifa.LeftWallNode + (ifa.Right * (space*0.5f));
				}
				
				Vector3 dif = tPos - targetPos;
				tDist = Vector3.Distance(tPos, targetPos);
				
				// The remaining budget ends inside this link, so the result lies on it. Otherwise
				// the whole link is used up and the walk continues from its end.
				if (tDist > cPre) { return targetPos + (dif.normalized * cPre); }
				
				targetPos = tPos;
				cPre -= tDist;
				
			}
		}
		else 
		{
			for(; index < 250; index++)
			{
				// Get next better interface to work with
				obstructionTargetInterface = (obstructionTargetInterface == 0) ? TrackManager.TrackInterfaces.Count - 1 : obstructionTargetInterface - 1;
				GI_RaceTrackManager_TrackInterface ifa = TrackManager.TrackInterfaces[obstructionTargetInterface];
				
				// Offset target
				if (flipped) {
					tPos = ifa.LeftWallNode + (ifa.Right * (space*0.5f));
				} else {
					tPos = ifa.RightWallNode - (ifa.Right * (space*0.5f));
				}
				
				Vector3 dif = tPos - targetPos;
				tDist = Vector3.Distance(tPos, targetPos);
				
				if (tDist > cPre) { return targetPos + (dif.normalized * cPre); }
				
				targetPos = tPos;
				cPre -= tDist;
			}	
		}
		
		// Reached only after 250 interfaces are walked without using up the distance.
		return Vector3.zero;
	}


	//---------------------------------------------------------
	void RetireFromRace() {
		// Does nothing when disconnected. Setting RetiredFromRace makes every later FixedUpdate
		// zero the outputs and return early.
		if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) {
			return;
		}
		
		// Focus is dropped before the manager is told and the message is shown.
		MyCar.SetFocus(false);
		
		TrackManager.RetireFromRace(TrackManagerID);
		DispatchGUIMessage(TrackManager.GetCompetitorInfo(TrackManagerID).GetDriverName() + " has retired from the Race!", 10.0f);
		
		RetiredFromRace = true;
		StartCoroutine(RemoveCar());
	}
	//---------------------------------------------------------
	IEnumerator RemoveCar() {
		// Deactivates the car once no interest objects are registered, or after 60 seconds at
		// most, waiting one frame per check.
		float RemoveTimer = 0;
		
		while (InterestObjects.Count != 0 && RemoveTimer < 60) {
			RemoveTimer += Time.deltaTime;
			yield return null;
		}
		
		gameObject.SetActive(false);
	}
	//---------------------------------------------------------
	IEnumerator ResetCar() {
		// Setting ResettingCar makes FixedUpdate zero the outputs and hold recovery. The coroutine
		// waits up to 30 seconds for the interest list to empty before the manager resets the car.
		if (ConnectionStatus == GI_RaceDriverController_ConnectionStatus.Disconnected) { yield return null; }
		
		ResettingCar = true;
		
		float timer = 0;
		
		
		// FixedUpdate clears InterestObjects at the end of each step, so this checks what has been
		// registered since.
		while (InterestObjects.Count != 0 && timer < 30) {
			timer += Time.deltaTime;
			yield return null;
		}
		
		TrackManager.ResetCar(TrackManagerID);
		ResettingCar = false;
		
		// stop iterating this counter
		CrashTimer = 0;
	}
	//---------------------------------------------------------
	
	//---------------------------------------------------------
	void UpdateTrackPosition() {
		// Moves at most one interface per call. A plane faces along each interface's flattened
		// Look direction through its position. Being on the positive side of the current plane
		// means the car has passed it, and being on the negative side of the previous plane means
		// it has dropped back.
		Vector3 currTarLook = CurrentTarget.Look;
		currTarLook.y = 0;
		
		Vector3 prevTarLook = PreviousTarget.Look;
		prevTarLook.y = 0;
		
		// Both normals are flattened, so crossing is judged in the horizontal plane only.
		Plane CIPlane = new Plane( currTarLook.normalized, CurrentTarget.Position );
		Plane PIPlane = new Plane( prevTarLook.normalized, PreviousTarget.Position );
		
		// Passing an interface saves the current target speed as the start of the next blend in
		// ComputeTargetSpeed.
		if( CIPlane.GetSide( CurrentPosition ) ) {
			PrevTargetSpeed = CurrentTargetSpeed;
			PreviousTarget = CurrentTarget;
			PreviousInterfaceNum = CurrentInterfaceNum;

			// if we are at finish line
			if (CurrentInterfaceNum == 0) {
				// Increase Lap & Check if we are Complete
				if (TrackManager.IncreaseLap(TrackManagerID) && !FinishedRace) {
					// Passing interface 0 counts a lap. The finish message is sent once, when
					// IncreaseLap reports completion before FinishedRace is set.
					GI_RaceTrackManager_CompetitorInfo ci = TrackManager.GetCompetitorInfo(TrackManagerID);
					DispatchGUIMessage(ci.GetDriverName() + " has finished the race in "
						+ GI_StringUtility.FormatPosition(ci.GetFinalPosition()) + " position!", 5.0f);
					FinishedRace = true;
				}
			}
			
			// Wraps back to interface 0 after the last one.
			CurrentInterfaceNum++;
			if (CurrentInterfaceNum == TrackManager.TrackInterfaces.Count) {
				CurrentInterfaceNum = 0;
			}
			
			CurrentTarget = TrackManager.GetInterface(CurrentInterfaceNum);
			CurrentTargetLook2D.x = CurrentTarget.Look.x;
			CurrentTargetLook2D.z = CurrentTarget.Look.z;
			CurrentTargetLook2D.Normalize();
		}
		else if (PIPlane.GetSide(CurrentPosition) == false) {
			// Dropping back across interface 0 takes away the lap that crossing it forwards had
			// added.
			if (PreviousInterfaceNum == 0) {
				// if get set as normal we changed direction of the race so we actually
				// decrease the lap!
				TrackManager.DecreaseLap(TrackManagerID);
			}
			// The previous interface becomes current, and the one before it becomes previous,
			// keeping the two consecutive.
			CurrentInterfaceNum = PreviousInterfaceNum;
			
			PreviousInterfaceNum = (PreviousInterfaceNum == 0) ? TrackManager.TrackInterfaces.Count - 1 : PreviousInterfaceNum - 1;
			
			CurrentTarget = PreviousTarget;
			PreviousTarget = TrackManager.GetInterface(PreviousInterfaceNum);
			CurrentTargetLook2D.x = CurrentTarget.Look.x;
			CurrentTargetLook2D.z = CurrentTarget.Look.z;
			CurrentTargetLook2D.Normalize();
		}
	}
	//---------------------------------------------------------	
	void ComputeTargetSpeed(GI_RaceTrackManager_RaceLineNode tarNode) {
		//  Get Distance to target
		
		if (tarNode == null) { return; }
		
		// Changes the speed only inside the interface's radius around the node. Outside it, the
		// last value carries over.
		float desiredRLNSpeed = tarNode.GetProcessedSpeed();
		float thisNodeDis = Vector3.Distance(tarNode.Position, CurrentPosition);
		
		if (thisNodeDis < CurrentTarget.Radius) {
			// Skill scales one 3.5th of the node speed. For example, a 140 mph node with skill
			// factor 0.5 gives 140 - 40 + 20 = 120.
			float quickSpeed = desiredRLNSpeed/SkillBias;
			CurrentTargetSpeed = desiredRLNSpeed - quickSpeed + (quickSpeed *TrackManager.ComputeAdaptableAISkillFactor(TrackManagerID, SkillLevel));
			// Blends from the speed saved at the last interface: the full new value at the node,
			// and PrevTargetSpeed at the edge of the radius.
			CurrentTargetSpeed = Mathf.Lerp(PrevTargetSpeed, CurrentTargetSpeed, 1.0f - (thisNodeDis / CurrentTarget.Radius));
		}
	}
}
