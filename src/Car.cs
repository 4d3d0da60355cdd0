/*
 * Simulates a drivable race car on a Unity Rigidbody with WheelColliders, and drives its visuals,
 * lights, damage models and skid effects. Start builds the friction curves, then the wheel
 * colliders, converts topSpeed to metres per second and resets the damage models. Each FixedUpdate
 * reads driver input, scaled by the health values. When the gear status is Engaged and the
 * controller is active, it then updates friction, applies drag, motor and brake torque, computes
 * rpm and shifts gears. Otherwise it zeroes the velocity. It then always recomputes ground contact
 * and applies steering. Update rebuilds lights when the track's time of day or visibility changes,
 * and animates wheels, skidmarks, smoke and skid sounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Car : MonoBehaviour
{
	#region Public Var
    public Transform[] frontWheels;
    public Transform[] rearWheels;
    /// <summary>
    /// Overwritten by SetupWheel with half the tire renderer's height for each wheel built, so
    /// after Start it holds the last wheel's value; UpdateWheelGraphics uses it to place every
    /// wheel mesh.
    /// </summary>
    private float wheelRadius = 0.4f;
    public float suspensionRange = 0.1f;

    public float suspensionDamper = 50;
    public float suspensionSpringFront = 18500;
    public float suspensionSpringRear = 9250;

    public float SlipFactor = 0.7f;
    public int maximumTurn = 30;
    public int minimumTurn = 12;
    /// <summary>
    /// A value of -1 means no override; UpdateFriction reads it once and resets it to -1, so an
    /// override lasts only one physics step unless SetSidewaysStiffnessOverride is called again.
    /// </summary>
    float sidewaysStiffnessOverride = -1f;

    public float transmissionEfficiency = 0.7f;

    public float[] gearRatios = { 2.3f, 1.78f, 1.30f, 1.00f, 0.74f, 0.50f };
    /// <summary>
    /// Indexed by currentGear, so it needs at least as many entries as gearRatios; the value scales
    /// throttle in ApplyMotorTorque.
    /// </summary>
    public float[] gearThrottleLimiting = { 0.2f, 0.2f, 0.2f, 1f, 1f, 1f };
    /// <summary>
    /// One upshift rpm threshold per gear except the top one: with 6 gear ratios and 5 entries,
    /// UpdateGear can shift up to gear index 5 and no further.
    /// </summary>
    public float[] autoRPMChangeUp = { 3000, 3000, 3000, 3000, 4500 };
    public float diffRatio = 3.42f;

    public float frontalArea = 2.0f;
    public float sideAreaMultiplier = 3.0f;
    public float coefDrag = 0.25f;
    public float coefRollingResistance = 0.01f;
    public float coefEngineBraking = 0.54f;
    public float brakeTorque = 1000;

    /// <summary>
    /// Set in miles per hour, but Start converts it in place to metres per second, so from then on
    /// GetTopSpeed and EvaluateSpeedToTurn work in m/s (180 mph becomes about 80.47 m/s).
    /// </summary>
    public float topSpeed = 180;

    public AnimationCurve EngineTorqueCurve;

    private bool handbrake = false;
    
    public Transform centerOfMass;

    /// <summary>
    /// Engine rpm derived from the first wheel's collider rpm in CalculateRPM, floored at 1000;
    /// also read by ApplyBrakeTorque and UpdateGear.
    /// </summary>
    private float rpm = 1000;
    private int currentGear = 0;

    public float SteeringHealth = 100;
    public float EngineHealth = 100;
    public float BrakingHealth = 100;
	
	public Color BrakeLightsMaterial_VMColor = Color.red;
	public Color HeadLightsMaterial_VMColor = Color.white;
	public List<CarHeadLightInfo> HeadLightList = new List<CarHeadLightInfo>();
	public List<CarBrakeLightInfo> BrakeLightList = new List<CarBrakeLightInfo>();

    public GameObject[] RearBodyModels;
    public GameObject[] FrontBodyModels;
    public GameObject[] LeftDoorModels;
    public GameObject[] RightDoorModels;
    public GameObject[] RearLightModels;
    public GameObject[] FrontLightModels;

    private Skidmarks skidmarks;
    private ParticleEmitter skidSmoke;
    #endregion

    #region Private Var
    /// <summary>
    /// Material intensity used for the dimmed brake lights when headlights are needed (not daytime
    /// or not clear visibility); fully lit brakes use 50.
    /// </summary>
    private float brakeLightsMaterial_OffIntensity = 10;

    /// <summary>
    /// Per-wheel seconds accumulated since the last skidmark update, indexed by the wheel's
    /// position in the wheels array; sized for four wheels in SetUpSkidmarks.
    /// </summary>
    private float[] skidmarkTime;
    private bool isSlipping = false;

    private WheelFrictionCurve forwardsWFC;
    private WheelFrictionCurve sidewaysWFC;
    private WheelFrictionCurve brakeWFC;
    private WheelFrictionCurve handbrakeWFC; //Rear traction loss (mainly for drifting)
    private WheelFrictionCurve handbrakeFWFC; //Front traction loss (mainly for RWD cars)

    private SoundController MySoundController;

    class Wheel
    {
        public WheelCollider collider;
        public Transform wheelGraphic;
        public Transform tireGraphic;
        public bool frontWheel;
        public bool rearWheel;

        /// <summary>
        /// -1 means no previous skidmark segment, so the next mark starts a new strip and the smoke
        /// is emitted as a single particle rather than interpolated from lastEmitPosition.
        /// </summary>
        public int lastSkidmark = -1;
        public Vector3 lastEmitPosition = Vector3.zero;
        public float lastEmitTime = Time.time;

        public Vector3 wheelVelo = Vector3.zero;
        public Vector3 groundSpeed = Vector3.zero;
    }
    Wheel[] wheels;
    float wheelCount;

    private Rigidbody MyRigidBody;
    private Transform MyTransform;

    float throttle;
    float steer;
    /// <summary>
    /// Countdown in seconds after a gear shift; while above zero, FixedUpdate skips motor torque
    /// and UpdateGear blocks further shifts.
    /// </summary>
    float gearChange = 0;
    /// <summary>
    /// Counts gear changes in either direction; while below 3, ApplyMotorTorque caps the throttle
    /// modifier at 0.2 regardless of gear.
    /// </summary>
    int launchHelper = 0;
    private bool canSteer = false;
    private bool canDrive = false;

    private int RearDamageIndex;
    private int FrontDamageIndex;
    private int LeftDamageIndex;
    private int RightDamageIndex;

    //Lights
    private List<GameObject> LightGameObjects = new List<GameObject>();
    private Material BrakeLightsMaterial;
    private Material HeadLightsMaterial;
    /// <summary>
    /// True while a BrakeLightsTimer coroutine is running, which keeps GetInput from starting
    /// overlapping timers.
    /// </summary>
    private bool BrakeLightsOn;

    private GI_RaceDriverAbstractController InputController;
    private GI_RaceTrackManager TrackManager;
    private GI_RaceTrackManager_TimeOfDay TimeOfDay;
    private GI_RaceTrackManager_Visibility Visibility;
    private GI_RaceDriverController_GearStatus gearStatus;

    /// <summary>
    /// Set for a fixed time by StallThrottle; while true, FixedUpdate does not call
    /// ApplyMotorTorque, so the colliders keep the last motorTorque assigned.
    /// </summary>
    private bool ThrottleDisabled = false;
    private bool Focus = false;

    #endregion

    /// <summary>
    /// Caches sibling components and the track manager singleton; TimeOfDay starts as Day so that
    /// Update builds lights only once the track reports something different.
    /// </summary>
    void Awake()
    {
        InputController = GetComponent<GI_RaceDriverAbstractController>();
        MySoundController = GetComponent<SoundController>();

        TrackManager = GI_RaceTrackManager.Instance;
        MyRigidBody = rigidbody;
        MyTransform = transform;
        TimeOfDay = GI_RaceTrackManager_TimeOfDay.Day;
    }

    /// <summary>
    /// Order matters here: wheels must be allocated before SetupWheelColliders fills it, and the
    /// friction curves built inside it must exist before SetupWheel copies them onto each collider.
    /// </summary>
    void Start()
    {
        //Special configuration for touchwiggle and wheel controllers
        if(InputController.GetType() == typeof(GI_RaceDriverController) && ((GI_RaceDriverController)InputController).IsUsingWheel())
            minimumTurn = maximumTurn;

        // A wheel controller makes the steering angle independent of speed, because
        // EvaluateSpeedToTurn then interpolates between two equal limits.
        wheels = new Wheel[frontWheels.Length + rearWheels.Length];
        SetupWheelColliders();
        SetupCenterOfMass();
        // Converted once; calling Start again would convert an already converted value a second
        // time.
        topSpeed = Convert_Miles_Per_Hour_To_Meters_Per_Second(topSpeed);

        SetUpSkidmarks();
        SetupBodyDamage(true);

        // Only the first rear and front light models' first material is driven; both start dark
        // until ConstructLights or BrakeLightsTimer light them.
        if (RearLightModels.Length > 0 && RearLightModels[0] != null && RearLightModels[0].renderer)
        {
            BrakeLightsMaterial = RearLightModels[0].renderer.materials[0];
            BrakeLightsMaterial.SetFloat("_Intensity", 0);
            BrakeLightsMaterial.SetColor("_VMColor", Color.black);
        }
        if (FrontLightModels.Length > 0 && FrontLightModels[0] != null && FrontLightModels[0].renderer)
        {
            HeadLightsMaterial = FrontLightModels[0].renderer.materials[0];
            HeadLightsMaterial.SetFloat("_Intensity", 0);
            HeadLightsMaterial.SetColor("_VMColor", Color.black);
        }

        LightGameObjects.Clear();
    }

    /// <summary>
    /// Creates one Light child per head and brake light entry and stores it back on the info
    /// object, so BrakeLightsTimer can later change its range and intensity. Any lights from a
    /// previous build are destroyed first, so repeated calls from Update do not stack lights.
    /// </summary>
    private void ConstructLights()
    {
        if (LightGameObjects.Count > 0)
            DestructLights();

        foreach (CarHeadLightInfo headLightInfo in HeadLightList)
        {
            //Create a new game object with a spotlight component
            GameObject LightGameObject = new GameObject("Head Light");
            LightGameObject.transform.parent = this.MyTransform;
            LightGameObject.transform.localPosition = headLightInfo.LocalPosition;
            LightGameObject.transform.localRotation = Quaternion.identity;
            LightGameObject.transform.localScale = Vector3.one;

            Light NewLight = LightGameObject.AddComponent<Light>();
            NewLight.type = headLightInfo.Type;
            NewLight.color = headLightInfo.LightColor;
            // Headlight intensity depends only on TimeOfDay; in daytime with poor visibility the
            // Day intensity is used.
            NewLight.intensity = (TimeOfDay == GI_RaceTrackManager_TimeOfDay.Day) ? headLightInfo.DayIntensity : headLightInfo.NightIntensity;
            NewLight.spotAngle = headLightInfo.SpotAngle;
            NewLight.range = headLightInfo.Range;

            headLightInfo.Light = NewLight;
            LightGameObjects.Add(LightGameObject);
        }

        foreach (CarBrakeLightInfo brakeLightInfo in BrakeLightList)
        {
            //Create a new game object with a spotlight component
            GameObject LightGameObject = new GameObject("Brake Light");
            LightGameObject.transform.parent = this.MyTransform;
            LightGameObject.transform.localPosition = brakeLightInfo.LocalPosition;
            LightGameObject.transform.localRotation = Quaternion.identity;
            LightGameObject.transform.localScale = Vector3.one;

            Light NewLight = LightGameObject.AddComponent<Light>();
            NewLight.type = brakeLightInfo.Type;
            NewLight.color = brakeLightInfo.LightColor;
            // Brake lights are created in their off state; BrakeLightsTimer switches them to
            // OnRange and OnIntensity while braking.
            NewLight.intensity = brakeLightInfo.OffIntensity;
            NewLight.range = brakeLightInfo.OffRange;

            brakeLightInfo.Light = NewLight;
            LightGameObjects.Add(LightGameObject);
        }

        // Glowing materials are set to the dimmed night look: the brake material at the off
        // intensity with half its colour, the headlight material at full colour and intensity 50.
        if (BrakeLightsMaterial != null)
        {
            BrakeLightsMaterial.SetFloat("_Intensity", brakeLightsMaterial_OffIntensity);
            BrakeLightsMaterial.SetColor("_VMColor", BrakeLightsMaterial_VMColor / 2);
        }
        if (HeadLightsMaterial != null)
        {
            HeadLightsMaterial.SetFloat("_Intensity", 50);
            HeadLightsMaterial.SetColor("_VMColor", HeadLightsMaterial_VMColor);
        }
    }

    /// <summary>
    /// Reverses ConstructLights: destroys the light objects, clears the Light references so
    /// BrakeLightsTimer skips them, and darkens both materials.
    /// </summary>
    private void DestructLights()
    {
        //Destroy all the gameobjects
        foreach (GameObject LightGameObject in LightGameObjects)
            Destroy(LightGameObject);
        LightGameObjects.Clear();

        //Nullify all the lights
        foreach (CarHeadLightInfo headLightInfo in HeadLightList)
            headLightInfo.Light = null;
        foreach (CarBrakeLightInfo brakeLightInfo in BrakeLightList)
            brakeLightInfo.Light = null;

        //Special materials
        if (BrakeLightsMaterial != null)
        {
            BrakeLightsMaterial.SetFloat("_Intensity", 0);
            BrakeLightsMaterial.SetColor("_VMColor", Color.black);
        }
        if (HeadLightsMaterial != null)
        {
            HeadLightsMaterial.SetFloat("_Intensity", 0);
            HeadLightsMaterial.SetColor("_VMColor", Color.black);
        }
    }

    //For efficiency these components are out params
    public void GetHealth(out float steeringHealth, out float engineHealth, out float brakingHealth)
    {
        // Returns the three health values, each between 0 and 100 as long as they are changed only
        // through the Apply*Damage methods.
        steeringHealth = SteeringHealth;
        brakingHealth = BrakingHealth;
        engineHealth = EngineHealth;
    }

    /// <summary>
    /// The warning check must run before the subtraction because it compares the health value
    /// before and after the hit.
    /// </summary>
    public void ApplySteeringDamage(float amount)
    {
        SteeringWarningLightCheck(amount, SteeringHealth);
        SteeringHealth = Mathf.Max(SteeringHealth - amount, 0);
    }

    public void ApplyEngineDamage(float amount)
    {
        WarningLightCheck(amount, EngineHealth);
        EngineHealth = Mathf.Max(EngineHealth - amount, 0);
    }

    public void ApplyBrakingDamage(float amount)
    {
        WarningLightCheck(amount, BrakingHealth);
        BrakingHealth = Mathf.Max(BrakingHealth - amount, 0);
    }

    /// <summary>
    /// Fires a GUI message and, for the focused car, a warning sound when a hit takes health across
    /// 75 or 30 downwards. Example: health 80 and damage 10 give 70, which crosses 75 and triggers
    /// it, while 70 and damage 5 gives 65 and crosses nothing.
    /// </summary>
    private void WarningLightCheck(float damage, float health)
    {
        float nextValue = health - damage;
        // A single large hit, such as 80 down to 20, satisfies both tests but still triggers only
        // once.
        if ((nextValue < 30 && health >= 30) || (nextValue < 75 && health >= 75))
        {
            if (TrackManager != null && InputController != null)
            {
                string driverName = TrackManager.GetCompetitorInfo(InputController.TrackManagerID).GetDriverName();
                string message = driverName + " has sustained some serious damage!";
                InputController.DispatchGUIMessage(message, 7);
            }
			
            if (MySoundController && Focus)
                MySoundController.PlayWarningLights();
        }
    }
	
	private void SteeringWarningLightCheck (float damage, float health)
	{
        // Same idea as WarningLightCheck but with thresholds 85 and 65, so steering warnings come
        // earlier. Example: 90 minus 10 gives 80, which crosses 85.
        if (TrackManager == null)
            return;

		float nextValue = health - damage;
		if ((nextValue < 65 && health >= 65) || (nextValue < 85 && health >= 85))
		{
            string driverName = TrackManager.GetCompetitorInfo(InputController.TrackManagerID).GetDriverName();
            string message = driverName + " has sustained some serious damage!";
            InputController.DispatchGUIMessage(message, 7);

            if(MySoundController != null && Focus)
				MySoundController.PlayWarningLights();
		}
	}
    #region Body Damage:
    /// <summary>
    /// Passing true resets all four damage indices to the undamaged model 0; either way each group
    /// then shows only the model at its current index.
    /// </summary>
    public void SetupBodyDamage (bool ResetDamage)
    {
        if (ResetDamage == true)
            RearDamageIndex = FrontDamageIndex = LeftDamageIndex = RightDamageIndex = 0;
        SetFrontDamageModel();
        SetRearDamageModel();
        SetLeftDamageModel();
        SetRightDamageModel();
    }

    private void SetFrontDamageModel ()
    {
        bool enabler;
        // Exactly one model per group is active, the one at FrontDamageIndex; null slots are
        // skipped. The rear view mirror renderers are refreshed after each toggle so mirrors pick
        // up the swapped meshes.
        for (int i = 0; i < FrontBodyModels.Length; i++)
        {
            if (i == FrontDamageIndex)
                enabler = true;
            else
                enabler = false;

            if (FrontBodyModels[i])
                FrontBodyModels[i].SetActive(enabler);

            if (GI_RaceCameraManager.Instance != null)
                GI_RaceCameraManager.Instance.RefreshRearViewMirrorRenderers();
        }
    }

    private void SetRearDamageModel ()
    {
        bool enabler;
        for (int i = 0; i < RearBodyModels.Length; i++)
        {
            if (i == RearDamageIndex)
                enabler = true;
            else
                enabler = false;

            if (RearBodyModels[i])
                RearBodyModels[i].SetActive(enabler);

            if (GI_RaceCameraManager.Instance != null)
                GI_RaceCameraManager.Instance.RefreshRearViewMirrorRenderers();
        }
    }

    private void SetLeftDamageModel ()
    {
        bool enabler;
        for (int i = 0; i < LeftDoorModels.Length; i++)
        {
            if (i == LeftDamageIndex)
                enabler = true;
            else
                enabler = false;

            if (LeftDoorModels[i])
                LeftDoorModels[i].SetActive(enabler);

            if (GI_RaceCameraManager.Instance != null)
                GI_RaceCameraManager.Instance.RefreshRearViewMirrorRenderers();
        }
    }

    private void SetRightDamageModel ()
    {
        bool enabler;
        for (int i = 0; i < RightDoorModels.Length; i++)
        {
            if (i == RightDamageIndex)
                enabler = true;
            else
                enabler = false;

            if (RightDoorModels[i])
                RightDoorModels[i].SetActive(enabler);

            if (GI_RaceCameraManager.Instance != null)
                GI_RaceCameraManager.Instance.RefreshRearViewMirrorRenderers();
        }
    }

    public void ApplyFrontBodyDamage ()
    {
        // Front and rear hits also cut throttle for 2 seconds and announce the damage, even when
        // the last damage model is already showing.
        StartCoroutine(StallThrottle(2));

        if (TrackManager != null && InputController != null)
        {
            string driverName = TrackManager.GetCompetitorInfo(InputController.TrackManagerID).GetDriverName();
            string message = driverName + " has some severe front body damage!";
            InputController.DispatchGUIMessage(message, 7);
        }
        // The index stops at the last model, so repeated hits past that point leave the visuals
        // unchanged.
        if (FrontDamageIndex >= FrontBodyModels.Length - 1)
            return;
        else
        {
            FrontDamageIndex++;
            SetFrontDamageModel();
        }
    }

    public void ApplyRearBodyDamage ()
    {
        StartCoroutine(StallThrottle(2));

        if (TrackManager != null && InputController != null)
        {
            string driverName = TrackManager.GetCompetitorInfo(InputController.TrackManagerID).GetDriverName();
            string message = driverName + " has some severe rear body damage!";
            InputController.DispatchGUIMessage(message, 7);
        }
        
        if (RearDamageIndex >= RearBodyModels.Length - 1)
        {
            return;
        }
        else
        {
            RearDamageIndex++;
            //The light models do not adhere to the same rules body models do
            if (RearDamageIndex < 2 && RearDamageIndex < RearLightModels.Length && RearLightModels[RearDamageIndex] != null && RearLightModels[RearDamageIndex].renderer)
            {
                // Only reached when the index has just become 1, so the brake light material is
                // switched once to the damaged rear light model's material and given the current
                // lit or unlit look.
                BrakeLightsMaterial = RearLightModels[RearDamageIndex].renderer.materials[0];

                if (BrakeLightsMaterial != null)
                {
                    // Same dim-or-dark rule that BrakeLightsTimer uses when it switches the brake
                    // lights off.
                    if (TimeOfDay != GI_RaceTrackManager_TimeOfDay.Day || Visibility != GI_RaceTrackManager_Visibility.Clear)
                    {
                        BrakeLightsMaterial.SetFloat("_Intensity", brakeLightsMaterial_OffIntensity);
                        BrakeLightsMaterial.SetColor("_VMColor", BrakeLightsMaterial_VMColor / 2);
                    }
                    else
                    {
                        BrakeLightsMaterial.SetFloat("_Intensity", 0);
                        BrakeLightsMaterial.SetColor("_VMColor", Color.black);
                    }
                }
            }
            SetRearDamageModel();
        }
    }
    
    /// <summary>
    /// Side hits only announce the damage and advance the door model; unlike front and rear hits
    /// they do not stall the throttle.
    /// </summary>
    public void ApplyLeftBodyDamage ()
    {
        if (TrackManager != null && InputController != null)
        {
            string driverName = TrackManager.GetCompetitorInfo(InputController.TrackManagerID).GetDriverName();
            string message = driverName + " has taken some damage!";
            InputController.DispatchGUIMessage(message, 7);
        }

        if (LeftDamageIndex >= LeftDoorModels.Length - 1)
        {
            return;
        }
        else
        {
            LeftDamageIndex++;
            SetLeftDamageModel();
        }
    }

    public void ApplyRightBodyDamage ()
    {
        if (TrackManager != null && InputController != null)
        {
            string driverName = TrackManager.GetCompetitorInfo(InputController.TrackManagerID).GetDriverName();
            string message = driverName + " has taken some damage!";
            InputController.DispatchGUIMessage(message, 7);
        }

        if (RightDamageIndex >= RightDoorModels.Length - 1)
        {
            return;
        }
        else
        {
            RightDamageIndex++;
            SetRightDamageModel();
        }
    }
    #endregion

    /// <summary>
    /// Public entry for external code to cut engine power for the given number of seconds.
    /// </summary>
    public void Stall(float Secs)
    {
        StartCoroutine(StallThrottle(Secs));
    }

    /// <summary>
    /// If two stalls overlap, the earlier one to finish clears ThrottleDisabled, so the later stall
    /// is shortened rather than extended.
    /// </summary>
    private IEnumerator StallThrottle(float secs)
    {
        ThrottleDisabled = true;
        yield return new WaitForSeconds(secs);
        ThrottleDisabled = false;
    }

    /// <summary>
    /// Takes effect for the next UpdateFriction call only; see sidewaysStiffnessOverride.
    /// </summary>
    public void SetSidewaysStiffnessOverride(float stiffnessOverride)
    {
        sidewaysStiffnessOverride = stiffnessOverride;
    }

    /// <summary>
    /// Polls the track each frame and rebuilds lights only when time of day or visibility changes:
    /// lights are removed for a clear day and built for any other combination.
    /// </summary>
    void Update()
    {
        if (TrackManager != null)
        {
            GI_RaceTrackManager_TimeOfDay currentTimeOfDay = TrackManager.TimeOfDay;
            GI_RaceTrackManager_Visibility currentVisibility = TrackManager.Visibility;
            if (currentTimeOfDay != TimeOfDay || currentVisibility != Visibility)
            {
                TimeOfDay = currentTimeOfDay;
                Visibility = currentVisibility;

                if (currentTimeOfDay == GI_RaceTrackManager_TimeOfDay.Day && currentVisibility == GI_RaceTrackManager_Visibility.Clear)
                    DestructLights();
                else
                    ConstructLights();
            }
        }

        // The velocity is in car-local space, where z is forward speed and x is sideways speed in
        // m/s.
        Vector3 relativeVelocity = MyTransform.InverseTransformDirection(MyRigidBody.velocity);
        UpdateWheelGraphics(relativeVelocity);
    }
	
	void FixedUpdate()
    {

        // Input is read every physics step even when the car is held in place, so gearStatus and
        // handbrake stay current.
        GetInput();
        Vector3 relativeVelocity = MyTransform.InverseTransformDirection(MyRigidBody.velocity);

        //Check if competeing in race
        if (gearStatus != GI_RaceDriverController_GearStatus.Engaged || !InputController.IsActive())
        {
            // Holds the car in place while it is not racing; angular velocity is left untouched.
            MyRigidBody.velocity = Vector3.zero;
        }
        else
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the 0.05 s shift delay
            // counts down in physics time.
            gearChange -= Time.deltaTime;
            UpdateFriction(relativeVelocity);
            ApplyResistanceForces(relativeVelocity);
            // After a shift, the colliders keep their previous motorTorque until gearChange
            // reaches zero.
            if(!ThrottleDisabled && gearChange <= 0)
                ApplyMotorTorque();
            ApplyBrakeTorque(relativeVelocity);
            CalculateRPM(relativeVelocity);
            UpdateGear(relativeVelocity);
        }

        CalculateState();

        //Allow for manual drifting
        ApplySteering(canSteer, relativeVelocity);
    }

    private void UpdateFriction(Vector3 relativeVelocity) //Update the wheel collider's friction curves based on surface level, plus feed in modifiers
    {
        // TrackSlipModifier scales sideways and braking grip per track, and 1 is used when no
        // track manager exists.
        float speedModifier = 1;
        if(TrackManager != null)
            speedModifier = TrackManager.TrackSlipModifier;

        //Turn traction up when nearly stationary
        if (Mathf.Abs(GetCurrentMPH()) < 1)
        {
            // Below 1 mph (including reversing at that speed) sideways grip is raised to 20 so the
            // car does not creep sideways; brakeWFC keeps its last stiffness in this case.
            sidewaysWFC.stiffness = 20f;
        }
        else
        {
            if (sidewaysStiffnessOverride != -1f)
                sidewaysWFC.stiffness = sidewaysStiffnessOverride;
            else
                sidewaysWFC.stiffness = SlipFactor * speedModifier;

            brakeWFC.stiffness = speedModifier * SlipFactor;
        }
        // Forward grip rises with gear but never drops below 0.7. With 6 ratios, gear 0 gives 1/6
        // ≈ 0.17, which is clamped to 0.7; gear 4 gives 5/6 ≈ 0.83; gear 5 gives 1.
        float relGearProgress = Mathf.Clamp01((currentGear + 1f) / (gearRatios.Length));
        forwardsWFC.stiffness = Mathf.Clamp(Mathf.Lerp(0f, 1f, relGearProgress), .7f, 1f);

        foreach (Wheel w in wheels)
        {
            // Under handbrake the rear wheels get a fixed 10000 brake torque and a zero-stiffness
            // sideways curve, so they lose lateral grip. The front wheels switch to a stiffer
            // curve (stiffness 2).
            if (handbrake && w.rearWheel)
            {
                w.collider.brakeTorque = 10000; //High brake rear traction loss
                w.collider.sidewaysFriction = handbrakeWFC; //Lower rear traction on declared curve
            }
            else if (handbrake && w.frontWheel) //Either use handbreak friction curve for front or stay standard
                w.collider.sidewaysFriction = handbrakeFWFC;
            else
            {
                w.collider.sidewaysFriction = sidewaysWFC; //Reset to standard sideriction
            }

            // Mathf.Sign returns 1 for zero, so with no throttle a car rolling forward keeps the
            // driving curve and a car rolling backward gets the braking curve.
            if (Mathf.Sign(throttle) == Mathf.Sign(relativeVelocity.z))
                w.collider.forwardFriction = forwardsWFC; //Standard driving curve
            else
                w.collider.forwardFriction = brakeWFC; //Breaking curve
        }
        // Consumes the one-step override.
        sidewaysStiffnessOverride = -1f;
    }

    //Apply rolling resistance & drag forces to rigidbody
    private void ApplyResistanceForces(Vector3 relVel)
    {
        // Drag blends from a linear to a per-axis quadratic law as speed rises from 0 to 100 mph.
        // At 50 mph each component is halfway between -v and -v|v|, and in reverse GetCurrentMPH
        // is negative, so the linear law is used. Sideways and vertical drag are multiplied by
        // sideAreaMultiplier.
        Vector3 airRes;

        //Per-component version of this: -relVel * Mathf.Abs(relVel)
        Vector3 airResTemp = new Vector3(
            -relVel.x * Mathf.Abs(relVel.x),
            -relVel.y * Mathf.Abs(relVel.y),
            -relVel.z * Mathf.Abs(relVel.z));
        //Slowing car improves handling
        airRes = Vector3.Lerp(-relVel, airResTemp, Mathf.Clamp01(GetCurrentMPH()/100));

        //Apply coefficients
        float airDensity = 1.2041f;
        // With the defaults this is 0.5 × 0.25 × 2.0 × 1.2041 ≈ 0.301.
        float dragFactor = 0.5f * coefDrag * frontalArea * airDensity;
        airRes.x *= dragFactor * sideAreaMultiplier;
        airRes.z *= dragFactor;
        airRes.y *= dragFactor * sideAreaMultiplier;

        //Apply rolling resistance
        float rollingResMag = coefRollingResistance * 9.81f;
        // Rolling resistance opposes the forward direction of travel with mass ×
        // coefRollingResistance × 9.81, which is 0.0981 × mass by default. Below 0.0981 m/s of
        // forward speed it is zeroed.
        Vector3 rollingRes = -Mathf.Sign(relVel.z) * MyTransform.forward * (rollingResMag * MyRigidBody.mass);
        if (Mathf.Abs(relVel.z) < rollingResMag)
            rollingRes *= 0;

        if (gearStatus == GI_RaceDriverController_GearStatus.Engaged)
        {
            MyRigidBody.AddForce(MyTransform.TransformDirection(airRes), ForceMode.Impulse);
            if (canDrive) //Let slide if our wheels are off the road, helps with performance
                MyRigidBody.AddForce(rollingRes, ForceMode.Impulse);
        }
    }

    private void ApplyMotorTorque()
    {
        float torque = 0;

        //Apply rpm limits
        float rpmMod = Mathf.Abs(rpm);
        // The torque curve is never sampled below 1000 rpm, and during a shift it is sampled at
        // 1000 rpm.
        if (rpmMod < 1000 || gearChange > 0)
            rpmMod = 1000;

        float engineTorque = EngineTorqueCurve.Evaluate(rpmMod);
        float throttleModifier = gearThrottleLimiting[currentGear];
        // The first three gear changes limit throttle to 0.2, softening the launch even in gears
        // whose own limit is 1.
        if (launchHelper < 3)
            throttleModifier = 0.2f;

        // Example: curve torque 200 at full throttle in gear 0 gives 200 × 1 × 0.2 = 40, then 40 ×
        // 2.3 × 3.42 × 0.7 ≈ 220 on every wheel, because all wheels are driven equally.
        float torqueMod = engineTorque * throttle * throttleModifier;

        //Apply power to wheels
        torque = torqueMod * gearRatios[currentGear] * diffRatio * transmissionEfficiency;

        //Apply torque to wheels
        foreach (Wheel w in wheels)
        {
            w.collider.motorTorque = torque;
        }
    }

    private void ApplyBrakeTorque(Vector3 relVel)
    {
        // Near standstill the brake torques from the previous step are kept, including any
        // handbrake torque.
        if (Mathf.Abs(relVel.z) < 0.01)
            return;

        foreach (Wheel w in wheels)
        {
            if (handbrake && w.rearWheel)
                continue; //Keep the handbrake torque UpdateFriction set
            // Brakes are released when throttle and motion agree in sign, including zero throttle
            // while rolling forward. Otherwise the torque is brake input plus engine braking.
            // Example: throttle -1 at 3000 rpm gives 1000 × 1 + 0.54 × 50 = 1027.
            if (Mathf.Sign(throttle) == Mathf.Sign(relVel.z))
                w.collider.brakeTorque = 0; //Accelerating, so let the wheels go
            else
                w.collider.brakeTorque = brakeTorque * Mathf.Abs(throttle) + coefEngineBraking * (rpm / 60);
            //Otherwise, brake!
        }
    }

    private void CalculateRPM(Vector3 relVel)
    {
        float wheelRPM = 0; //All of the wheels will use the wheel rpm
        float driveWheelRadius = 0;
        // Only the first wheel in the array, a front wheel when front wheels exist, supplies both
        // wheel rpm and radius; the loop breaks after one pass. Example: 500 wheel rpm in gear 0
        // gives 500 × 2.3 × 3.42 ≈ 3933 engine rpm.
        foreach (Wheel w in wheels) //Just look at the first wheel, they're all the same anyway
        {
            wheelRPM = w.collider.rpm;
            rpm = wheelRPM * gearRatios[currentGear] * diffRatio;
            driveWheelRadius = w.collider.radius;
            break;
        }

        // The floor also covers reverse, where wheel rpm is negative, so rpm never reads below
        // 1000.
        if (rpm < 1000)
            rpm = 1000;

        //Work out if we're slipping
        float actualWheelSpeed = wheelRPM * 2 * Mathf.PI * driveWheelRadius / 60;
        // The wheel's surface speed is compared with forward car speed. With radius 0.4 and 500
        // rpm it is 500 × 2π × 0.4 / 60 ≈ 20.9 m/s, so the car slips if it moves slower than about
        // 19.4 or faster than about 22.4 m/s.
        if (Mathf.Abs(actualWheelSpeed - relVel.z) > 1.5f)
        { //Diff of 1.5 m/s is nearly 5 km/h
            isSlipping = true;//CARSPEED       WHEELSPEED
        }
        else
        {
            isSlipping = false;
        }
    }

    /// <summary>
    /// Front wheels fill the first slots of wheels and rear wheels follow, which CalculateRPM and
    /// the skidmarkTime indices depend on.
    /// </summary>
    private void SetupWheelColliders()
    {
        SetupWheelFrictionCurve();

        int i = 0;
        foreach (Transform t in frontWheels)
        {
            wheels[i] = SetupWheel(t, true);
            i++;
        }
        foreach (Transform t in rearWheels)
        {
            wheels[i] = SetupWheel(t, false);
            i++;
        }
    }

    /// <summary>
    /// Builds the five curves once. UpdateFriction later changes only the stiffness of the
    /// sideways, forward and brake curves and assigns the structs to colliders by value each step.
    /// </summary>
    private void SetupWheelFrictionCurve()
    {
        sidewaysWFC = new WheelFrictionCurve();
        sidewaysWFC.extremumSlip = 1f;
        sidewaysWFC.extremumValue = 350f;
        sidewaysWFC.asymptoteSlip = 2f;
        sidewaysWFC.asymptoteValue = 150f;
        sidewaysWFC.stiffness = 1f;

        handbrakeWFC = new WheelFrictionCurve();
        handbrakeWFC.extremumSlip = 1f;
        handbrakeWFC.extremumValue = 300f;
        handbrakeWFC.asymptoteSlip = 2f;
        handbrakeWFC.asymptoteValue = 150;
        // Zero stiffness gives the handbraked rear wheels no sideways grip.
        handbrakeWFC.stiffness = 0f;

        handbrakeFWFC = new WheelFrictionCurve();
        handbrakeFWFC.extremumSlip = 1f;
        handbrakeFWFC.extremumValue = 300f;
        handbrakeFWFC.asymptoteSlip = 2f;
        handbrakeFWFC.asymptoteValue = 150;
        handbrakeFWFC.stiffness = 2f;

        forwardsWFC = new WheelFrictionCurve();
        forwardsWFC.extremumSlip = .5f;
        forwardsWFC.extremumValue = 6000f;
        forwardsWFC.asymptoteSlip = 2f;
        forwardsWFC.asymptoteValue = 400f;
        forwardsWFC.stiffness = 1f;

        brakeWFC = new WheelFrictionCurve();
        brakeWFC.extremumSlip = 1f;
        brakeWFC.extremumValue = 500f;
        brakeWFC.asymptoteSlip = 2f;
        brakeWFC.asymptoteValue = 250f;
        brakeWFC.stiffness = 1f;
    }

    /// <summary>
    /// Creates a collider object at the wheel mesh's pose, parented to the car, with spring
    /// strength chosen by axle. The tire transform is taken as the second entry of
    /// GetComponentsInChildren, because the first entry is the wheel transform itself. The collider
    /// radius is taken from the tire renderer bounds.
    /// </summary>
    private Wheel SetupWheel(Transform wheelTransform, bool isFrontWheel)
    {
        //Create wheel collider and attach it to the car
        GameObject cpGameObject = new GameObject(wheelTransform.name + " Collider");
        cpGameObject.transform.position = wheelTransform.position;
        cpGameObject.transform.parent = transform;
        cpGameObject.transform.rotation = wheelTransform.rotation;

        WheelCollider wheelCollider = cpGameObject.AddComponent(typeof(WheelCollider)) as WheelCollider;
        wheelCollider.suspensionDistance = suspensionRange;

        JointSpring spring = wheelCollider.suspensionSpring;
        if (isFrontWheel)
            spring.spring = suspensionSpringFront;
        else
            spring.spring = suspensionSpringRear;
        spring.damper = suspensionDamper;
        wheelCollider.suspensionSpring = spring;

        wheelCollider.mass = 3.2f;
        wheelCollider.sidewaysFriction = sidewaysWFC;
        wheelCollider.forwardFriction = forwardsWFC;

        Wheel wheel = new Wheel();
        wheel.collider = wheelCollider;
        wheel.wheelGraphic = wheelTransform;
        wheel.tireGraphic = wheelTransform.GetComponentsInChildren<Transform>()[1]; //Get actual tire transform
        wheelRadius = wheel.tireGraphic.renderer.bounds.size.y / 2;
        wheel.collider.radius = wheelRadius;

        // Front wheels are re-parented under a new steer column object, so UpdateWheelGraphics can
        // steer them by rotating the parent's Y angle while the tire spins independently.
        if (isFrontWheel)
        {
            wheel.frontWheel = true;
            cpGameObject = new GameObject(wheelTransform.name + " Steer Column");
            cpGameObject.transform.position = wheelTransform.position;
            cpGameObject.transform.rotation = wheelTransform.rotation;

            //Attach game object to the car
            cpGameObject.transform.parent = transform;

            //Apparently easier to have the wheel mesh become a child of the steer column
            wheelTransform.parent = cpGameObject.transform;
        }
        else
            wheel.rearWheel = true;

        return wheel;
    }

    /// <summary>
    /// The marker's local position is copied, so it is only correct when the marker is a direct
    /// child of the car.
    /// </summary>
    private void SetupCenterOfMass()
    {
        //Lower center of mass to make it harder to flip
        if (centerOfMass != null)
            MyRigidBody.centerOfMass = centerOfMass.localPosition;
    }

    /// <summary>
    /// Uses the first Skidmarks object found in the scene and its child particle emitter; when none
    /// exists, skidmarks stays null and UpdateWheelGraphics skips marks and smoke.
    /// </summary>
    private void SetUpSkidmarks()
    {
        if (FindObjectOfType(typeof(Skidmarks)))
        {
            skidmarks = (Skidmarks)FindObjectOfType(typeof(Skidmarks));
            skidSmoke = skidmarks.GetComponentInChildren<ParticleEmitter>();
        }

        skidmarkTime = new float[4];
        for (int i = 0; i < 4; i++)
        {
            skidmarkTime[i] = 0;
        }
    }

    /// <summary>
    /// Damage scales input. Health 30 gives steering 0.5 because of the clamp, engine 0.3 and
    /// braking 0.3, and engine health 0 still leaves 3 percent throttle. Positive throttle is
    /// scaled by engine health and negative throttle by braking health.
    /// </summary>
    private void GetInput()
    {
        if (InputController == null)
            return;

        //Figure how banged up the car is
        float steeringMod = Mathf.Clamp(SteeringHealth / 100f, 0.5f, 1f);
        float brakingMod = Mathf.Clamp(BrakingHealth / 100f, 0.1f, 1f);
        float engineMod = Mathf.Clamp(EngineHealth / 100f, .03f, 1f);

        throttle = InputController.GetThrottle();
        if(throttle > 0)
            throttle *= engineMod;
        else
            throttle *= brakingMod;

        //Reduce steering
        steer = InputController.GetSteering() * steeringMod;
        gearStatus = InputController.GetGearStatus();
        // A brake input past -0.15 lights the brake lights for one second; holding the brake
        // restarts the timer each time the previous one ends.
        if (throttle < -0.15f && !BrakeLightsOn)
            StartCoroutine(BrakeLightsTimer());
        handbrake = InputController.IsBraking();
    }

    /// <summary>
    /// Runs only when a brake light material exists. It lights the material and any created Light
    /// objects, waits one second, then restores the dimmed night look or full dark depending on
    /// time of day and visibility.
    /// </summary>
    private IEnumerator BrakeLightsTimer()
    {
        //Can't turn off what isn't on
        if (BrakeLightsMaterial != null)
        {
            //Turn on lights
            BrakeLightsOn = true;
            BrakeLightsMaterial.SetFloat("_Intensity", 50);
            BrakeLightsMaterial.SetColor("_VMColor", BrakeLightsMaterial_VMColor);
            foreach (CarBrakeLightInfo lightInfo in BrakeLightList)
            {
                if (lightInfo.Light != null)
                {
                    lightInfo.Light.range = lightInfo.OnRange;
                    lightInfo.Light.intensity = lightInfo.OnIntensity;
                }
            }

            yield return new WaitForSeconds(1.0f);

            //Turn off lights
            if (TimeOfDay != GI_RaceTrackManager_TimeOfDay.Day || Visibility != GI_RaceTrackManager_Visibility.Clear)
            {
                BrakeLightsMaterial.SetFloat("_Intensity", brakeLightsMaterial_OffIntensity);
                BrakeLightsMaterial.SetColor("_VMColor", BrakeLightsMaterial_VMColor / 2);
            }
            else
            {
                BrakeLightsMaterial.SetFloat("_Intensity", 0);
                BrakeLightsMaterial.SetColor("_VMColor", Color.black);
            }

            foreach (CarBrakeLightInfo lightInfo in BrakeLightList)
            {
                if (lightInfo.Light != null)
                {
                    lightInfo.Light.range = lightInfo.OffRange;
                    lightInfo.Light.intensity = lightInfo.OffIntensity;
                }
            }
            BrakeLightsOn = false;
        }
    }

    /// <summary>
    /// Runs per frame: it positions and spins the wheel meshes, drives skid and off-road sounds,
    /// lays skidmarks with smoke, and updates isSlipping. It then adds force kicks for off-road
    /// sliding or slipping in low gears.
    /// </summary>
    private void UpdateWheelGraphics(Vector3 relativeVelocity)
    {
        int i = -1;
        int collisions = 0;
        int slideOffRoad = 0;

        //Horizontal skidding
        float horzSkid = Mathf.Abs(Vector3.Dot(MyTransform.right, MyRigidBody.velocity));
        //Check if we're sliding on the ground overall
        if (MySoundController != null)
        {
            // Skid sound starts when sideways speed exceeds 7 m/s or the drive wheel slips while
            // grounded. The off-road sound is stopped each frame and restarted below for a
            // grounded wheel on the OffRoad layer.
            if (horzSkid > 7 || (isSlipping && canDrive))
                MySoundController.Skid(true, 1);
            MySoundController.PlayOffRoad(false, 0);
        }

        foreach (Wheel w in wheels)
        {
            i++;
            WheelCollider col = w.collider;
            WheelHit hit = new WheelHit();

            if (col.GetGroundHit(out hit))
            {
                // Grounded wheels are placed along the collider's up axis at the contact height
                // plus the wheel radius, so the mesh follows the suspension.
                collisions++;
                //Sound code
                if (Focus && hit.collider.gameObject.layer == LayerMask.NameToLayer("OffRoad") && relativeVelocity.magnitude > 2f)
                {
                    if (MySoundController != null)
                        MySoundController.PlayOffRoad(true, Mathf.Clamp(1 - (relativeVelocity.magnitude / topSpeed), 0.45f, 0.65f));
                    slideOffRoad++;
                }
                //End sound code

                w.wheelGraphic.localPosition = col.transform.up * (wheelRadius + col.transform.InverseTransformPoint(hit.point).y);
                w.wheelVelo = MyRigidBody.GetPointVelocity(hit.point);
                w.groundSpeed = w.wheelGraphic.InverseTransformDirection(w.wheelVelo);

                //Skidmarks and smoke
                if (skidmarks) //Check to see if we have a skidmarks class in the scene
                {
                    // Marks for a wheel are laid at most about every 0.02 s once a strip is in
                    // progress; skipped frames add to the counter, and the total becomes the
                    // elapsed time of the next update.
                    if (skidmarkTime[i] < 0.02f && w.lastSkidmark != -1)
                    {
                        //If the time elapsed since the last emit time is less than 0.02s, skip this update
                        //(and then use the result back in Skidmarks.AddSkidMark()
                        //for the next skidmark's elapsed time param).
                        skidmarkTime[i] += Time.deltaTime;
                    }
                    else
                    {
                        //Handle instance that this is the first emit (elapsed time == 0)
                        float elapsedTime = (skidmarkTime[i] == 0) ? Time.deltaTime : skidmarkTime[i];
                        //Reset our update time counter for this wheel, since we're about to update.
                        skidmarkTime[i] = 0;
                        // Marks are laid for sideways ground speed above 15 m/s, for a handbraked
                        // rear wheel, or while the drive wheel slips. Example: 20 m/s sideways
                        // gives skidding 5 and a base intensity of 0.5, scaled by wheel load over
                        // spring strength clamped to 0..1.
                        float handbrakeMarks = (handbrake && w.rearWheel) ? (w.wheelVelo.magnitude * 0.3f) : 0;
                        float skidding = (Mathf.Abs(w.groundSpeed.x) - 15);
                        if (skidding > 0 || handbrakeMarks > 0 || isSlipping)
                        {
                            //Calculate our emission velocity based on the some right-bits
                            Vector3 emissionVelocity = MyTransform.TransformDirection(skidSmoke.localVelocity) + skidSmoke.worldVelocity;
                            //Emits particles to smooth out the appearance of the skidmarks
                            //by forcing a panel of smoke between discrete emits.
                            if (w.lastSkidmark != -1)
                            {
                                //Calculate the number of particles that have to be emitted since the last update
                                float emitsPerSecond = Random.Range(skidSmoke.minEmission, skidSmoke.maxEmission);
                                // Smoke is spread between the last emit point and the current hit.
                                // Example: 10 emits per second, last emit at 1.23 s and now 1.5 s
                                // give 12.3 and 15, ceilings 13 and 15, so numEmits is 2 and the
                                // loop emits 3 particles at fractions 0.26, 0.63 and 1.0 along the
                                // path.
                                float prevEmissions = w.lastEmitTime * emitsPerSecond;
                                float curEmissions = Time.time * emitsPerSecond;

                                int numEmits = Mathf.CeilToInt(curEmissions) - Mathf.CeilToInt(prevEmissions);
                                int prevNumEmits = Mathf.CeilToInt(prevEmissions);

                                //Emit the calculated number of particles
                                for (int e = 0; e <= numEmits; e++)
                                {
                                    float lerpValue = Mathf.InverseLerp(prevEmissions, curEmissions, prevNumEmits + e);
                                    skidSmoke.Emit(
                                        //Position
                                        Vector3.Lerp(w.lastEmitPosition, hit.point, lerpValue) +
                                        //Position offset
                                        new Vector3(Random.Range(-0.1f, 0.1f),
                                                    Random.Range(-0.1f, 0.1f),
                                                    Random.Range(-0.1f, 0.1f)),
                                        //Velocity
                                        emissionVelocity + w.wheelVelo * 0.05f,
                                        //Size
                                        Random.Range(skidSmoke.minSize, skidSmoke.maxSize),
                                        //Energy
                                        Random.Range(skidSmoke.minEnergy, skidSmoke.maxEnergy),
                                        //Shader color
                                        Color.white);
                                }
                            }
                            else
                            {
                                //Emit the particle simply
                                skidSmoke.Emit(
                                    //Position
                                    hit.point + new Vector3(Random.Range(-0.1f, 0.1f),
                                                            Random.Range(-0.1f, 0.1f),
                                                            Random.Range(-0.1f, 0.1f)),
                                    //Velocity
                                    emissionVelocity + w.wheelVelo * 0.05f,
                                    Random.Range(skidSmoke.minSize, skidSmoke.maxSize),
                                    Random.Range(skidSmoke.minEnergy, skidSmoke.maxEnergy),
                                    //Shader color
                                    Color.white);
                            }

                            //Update our last-emit variables with the emit we just processed
                            w.lastEmitPosition = hit.point;
                            // The mark is placed ahead of the contact point by the car's velocity
                            // times elapsedTime, and its returned index chains the next segment to
                            // this one.
                            w.lastEmitTime = Time.time;

                            //Calculate our skid width and apply it
                            w.lastSkidmark = skidmarks.AddSkidMark(
                                hit.point + MyRigidBody.velocity * elapsedTime, //Position
                                hit.normal,//Normal
                                (skidding * 0.1f + handbrakeMarks) * Mathf.Clamp01(hit.force / col.suspensionSpring.spring), //Intensity
                                w.lastSkidmark); //Last index

							// Only reached once a strip has started, that is when marks are being
							// laid.
							if (MySoundController != null)
								MySoundController.Skid(true, 1);
                        }
                        else if (horzSkid <= 7 && !isSlipping)
                        {
                            // Ending a strip here resets the chain so the next skid starts a fresh
                            // mark.
                            w.lastSkidmark = -1;
							if (MySoundController != null)
								MySoundController.Skid(false, 0);
                        }
                    }//End skidmarks
                }
            }
            else
            {
                // An airborne wheel hangs at full suspension extension below its collider.
                w.wheelGraphic.position = col.transform.position - col.transform.up * suspensionRange;
                if (skidmarks) //Check to see if we have a skidmarks class in the scene
                {
                    w.lastSkidmark = -1; //Reset our last-emit variables to signal the next mark that this is a new panel.
					if (MySoundController != null && !isSlipping)
						MySoundController.Skid(false, 0);
                }
            }

            //Front & rear wheel turning
            if (w.frontWheel)
            {
                // Visual steering always uses maximumTurn, while the physical steer angle in
                // ApplySteering shrinks with speed.
                Vector3 temp = w.wheelGraphic.parent.localEulerAngles;
                temp.y = steer * maximumTurn;
                w.wheelGraphic.parent.localEulerAngles = temp;
            }

            // Spin is the collider rpm converted to degrees per frame: rpm × 2π / 60 gives rad/s,
            // then times deltaTime and Rad2Deg. Handbraked rear tires stop spinning.
            if (w.frontWheel || (w.rearWheel && !handbrake) )
                w.tireGraphic.Rotate(Vector3.right * w.collider.rpm * 2 * Mathf.PI / 60 * Time.deltaTime * Mathf.Rad2Deg);
        }

        // These branches are exclusive: with no wheel grounded only isSlipping is cleared, and the
        // off-road kick takes precedence over the low-gear slip kick.
        if (collisions == 0)
        { //If wheels aren't touching the ground, we can't be slipping
            isSlipping = false;
        }
        else if (slideOffRoad > 0 && relativeVelocity.magnitude > 40f)
        {
            //If there is at least one wheel off road, add some slip
            MyRigidBody.AddRelativeForce(-Vector3.forward * (10000f * slideOffRoad));
            // Above 40 m/s each off-road wheel adds 10000 of backward force and up to 18000 of
            // random upward force.
            MyRigidBody.AddRelativeForce(Vector3.up * Random.Range(0, 18000 * slideOffRoad));
        }
        //Put the car in air if we are sliping
        else if (isSlipping && currentGear < 2)
        {
            // A slipping car in gear 0 or 1 gets a random upward push of 7000 to 18000.
            MyRigidBody.AddRelativeForce(Vector3.up * Random.Range(7000, 18000));
        }
    }

    /// <summary>
    /// Upshifts need the next gear to exist, rpm above that gear's threshold and positive throttle.
    /// Downshifts happen below 2500 rpm with no throttle, or below 1000 rpm at any throttle, and
    /// each shift starts the 0.05 s lockout. Because rpm is floored at 1000, the second downshift
    /// condition cannot be met.
    /// </summary>
    private void UpdateGear(Vector3 relativeVelocity)
    {
        //If below 5 mph, we're in first gear
        //Otherwise, heavy torque when going very slow can apply forces to vehicle for the first few seconds and cause eratic behaviour
        if (GetCurrentMPH() < 5)
        {
            // Reversing also counts as below 5 mph, so reverse always runs in gear 0.
            currentGear = 0;
            return;
        }

        //Don't allow gear changes if we just made one
        if (gearChange > 0)
            return;

        //Detect if we should change gears
        if (currentGear < autoRPMChangeUp.Length
            && //Check the next gear is possible
            rpm > autoRPMChangeUp[currentGear] //Check to change up
           && throttle > 0) //Don't change gears when braking
        {
            currentGear++;
            launchHelper++;
            gearChange = 0.05f;
        }
        else if (currentGear > 0) //Change down?
        {
            if ((rpm < 2500 && throttle <= 0) || rpm < 1000)
            {
                currentGear--;
                launchHelper++;
                gearChange = 0.05f;
            }
        }
    }

    //Calculate if the car is off the ground, we can't drive of we are off the ground :)
    private void CalculateState()
    {
        // canDrive is true when any wheel is grounded and canSteer when any front wheel is
        // grounded; both are recomputed from scratch every physics step.
        canDrive = false;
        canSteer = false;

        foreach (Wheel w in wheels)
        {
            if (w.collider.isGrounded)
            {
                canDrive = true;

                if (w.frontWheel)
                    canSteer = true;
            }
        }
    }

    //Apply steering forces
    private void ApplySteering(bool canSteer, Vector3 relativeVelocity)
    {
        //Reduce angular drag based on the speed of the car
        MyRigidBody.angularDrag = Mathf.Abs(relativeVelocity.z) / 5;
        // Angular drag is forward speed over 5, for example 20 m/s gives 4, and it drops to 0
        // under brake input. When steering is blocked, the last steer angles are left on the
        // colliders.
        if (throttle < 0) //No angular drag while braking
            MyRigidBody.angularDrag = 0;

        if (canSteer)
        {
            if (gearStatus != GI_RaceDriverController_GearStatus.Engaged)
                return;

            // Uses the full velocity magnitude in m/s against the converted topSpeed. A tiny steer
            // input below 0.01 is treated as zero.
            float turn = EvaluateSpeedToTurn(MyRigidBody.velocity.magnitude);
            if (Mathf.Abs(steer) < 0.01f)
                steer = 0;

            foreach (Wheel w in wheels){
                if (w.frontWheel)
                    w.collider.steerAngle = turn * steer;
                else
                    w.collider.steerAngle = 0;
            }
        }
    }

    //Convert the speed of the vehicle to mph
    public float GetCurrentMPH()
    {
        // Signed forward speed: negative when rolling backwards, and sideways motion is ignored.
        return (Vector3.Dot(MyRigidBody.velocity, MyTransform.forward)) * GI_Math.MPSTOMPH;
    }

    //Get the physical top speed of the vehicle!
    public float GetTopSpeed()
    {
        // Metres per second once Start has run.
        return topSpeed;
    }

    public Vector3 GetPosition()
    {
        return MyTransform.position;
    }

    private float Convert_Miles_Per_Hour_To_Meters_Per_Second(float value)
    {
        // 1 mph is 0.44704 m/s.
        return value * 0.44704f;
    }

    private float Convert_Meters_Per_Second_To_Miles_Per_Hour(float value)
    {
        return value * GI_Math.MPSTOMPH;
    }

    private bool HaveTheSameSign(float first, float second)
    {
        if (Mathf.Sign(first) == Mathf.Sign(second))
            return true;
        return false;
    }

    //Determine how sensitive the car should be to speed, this can be used as a simple traction slip
    private float EvaluateSpeedToTurn(float speed)
    {
        // Full maximumTurn at rest, falling linearly to minimumTurn at half of topSpeed and
        // staying there. Example: with 180 mph (about 80.47 m/s) and speed 20 m/s, the factor is 1
        // − 20 / 40.23 ≈ 0.50, giving 12 + 0.50 × 18 ≈ 21 degrees.
        if (speed > topSpeed / 2)
            return minimumTurn;
        float speedFactor = 1 - (speed / (topSpeed / 2));

        return minimumTurn + (speedFactor * (maximumTurn - minimumTurn));
    }

    /// <summary>
    /// Focus gates the warning light and off-road sounds to the car that has it.
    /// </summary>
    public void SetFocus(bool focus)
    {
        Focus = focus;
    }

    public bool HasFocus()
    {
        return Focus;
    }
	
    #region Vehicle Information
    public float GetCurrentRPM()
    {
        // Never below 1000 once CalculateRPM has run.
        return rpm;
    }

    public int GetCurrentGear()
    {
        // Zero-based index into gearRatios.
        return currentGear;
    }

    public float GetCurrentThrottle()
    {
        // Already scaled by engine or braking health in GetInput.
        return throttle;
    }

    public GI_RaceDriverController_GearStatus GetGearStatus()
    {
        return gearStatus;
    }
    #endregion
}
