/*
 * Turns physics contacts against barriers and other cars into damage, sounds and particle effects
 * for the car on the same object. OnCollisionEnter sorts each new hit into frontal, rear or
 * side-on by the angle between the car's forward axis and the reversed contact normal, and scales
 * the damage from the impact speed in mph. OnCollisionStay adds a small steady scrape while a side
 * contact lasts, and it shares the per-side accumulators with OnCollisionEnter. Update fades the
 * metal screech once 0.4 seconds pass with no side contact resetting ScreechTimer. Contacts on the
 * road layer are ignored, and the sound controller and particle manager are optional.
 */
using UnityEngine;

[RequireComponent (typeof (Car))]
[RequireComponent (typeof (Rigidbody))]
public class CrashController : MonoBehaviour 
{
	/// <summary>
	/// Forward speed in mph above which a hit counts as a big crash; above twice this value it
	/// counts as a major crash.
	/// </summary>
	private float CrumpleSpeed = 20;
	/// <summary>
	/// Forward speed in mph that a frontal hit must exceed before engine and braking damage are
	/// applied.
	/// </summary>
	private float MinDamageThreshold = 10;
	/// <summary>
	/// Multiplier from mph to damage units, applied once or twice in each formula.
	/// </summary>
	private float SpeedDamageRatio = 0.3f;
	/// <summary>
	/// Amount of side damage that must build up past the last marker before one more body-damage
	/// step is applied on that side.
	/// </summary>
	private float SideDamageStep = 30;

	/// <summary>
	/// Running totals of sideswipe damage for each side, which only grow. Each marker holds its
	/// side's total at the last body-damage step, so with a step of 30 a side first crumples when
	/// its total passes 30, say at 31, and again only when it passes 61.
	/// </summary>
	private float AccumulatedLeftDamage = 0;
	private float AccumulatedRightDamage = 0;
	private float LeftDamageMarker = 0;
	private float RightDamageMarker = 0;

	/// <summary>
	/// Seconds since a side contact last played the screech; both collision handlers reset it.
	/// </summary>
	private float ScreechTimer = 0;

	private int KerbLayer, BarrierLayer, RoadLayer, CarLayer;

	private Transform MyTransform;
	private Rigidbody MyRigidBody;
	private Car MyCar;
	private SoundController MySoundController;
	private CrashParticleManager MyCrashParticleManager;

	void Awake()
	{
		MySoundController = GetComponent<SoundController> ();
		MyCar = GetComponent<Car>();
		MyRigidBody = rigidbody;
		MyTransform = transform;
		// Read once here, so a particle manager created after Awake is not picked up.
		MyCrashParticleManager = CrashParticleManager.Instance;

		// Layer indices are looked up by name; a name with no matching layer gives -1.
		KerbLayer = LayerMask.NameToLayer ("Kerb");
		BarrierLayer = LayerMask.NameToLayer ("Track Barriers");
		RoadLayer = LayerMask.NameToLayer ("Road");
		CarLayer = LayerMask.NameToLayer ("Car");
	}

	void Update()
	{
		if (MySoundController != null)
		{
			ScreechTimer += Time.deltaTime;
			// After 0.4 s with no side contact this fade call runs every frame, and each call
			// lowers the volume by 0.02, so a screech at 0.2 falls silent in 10 frames.
			if (ScreechTimer > 0.4f)
			{
				MySoundController.PlayMetalScreech(false);
			}
		}
	}
	
	void OnCollisionEnter(Collision collInfo)
	{
		if ((enabled) && (collInfo.contacts.Length > 0) && (collInfo.gameObject.layer != RoadLayer)) //avoid bank issues
		{
			// Kerb strikes only play a sound, and only for the car with focus; none of the damage
			// code runs for them.
			if ((collInfo.gameObject.layer == KerbLayer) && (MyCar.HasFocus()) && (MySoundController != null)) //only player kerbs
			{
				StartCoroutine(MySoundController.PlayKerbHit());
			}else if ((collInfo.gameObject.layer == BarrierLayer) || (collInfo.gameObject.layer == CarLayer))
			{
				float unityspeed = collInfo.relativeVelocity.magnitude; //metres per second
				float speed = unityspeed * GI_Math.MPSTOMPH;
				
				// Contact point in the car's local space; the sign of its x picks the side that
				// takes body damage.
				Vector3 crashpoint = MyTransform.InverseTransformPoint(collInfo.contacts[0].point);
				
				Vector3 contactNormal = collInfo.contacts[0].normal;
				contactNormal.Normalize();
				// The relative speed is laid along the contact normal and then projected onto the
				// car's forward and right axes, each as an absolute value in mph. For example, a
				// hit whose normal lies along the forward axis gives full forward speed and zero
				// side speed.
				float forwardSpeed = Mathf.Abs((Vector3.Dot(contactNormal * collInfo.relativeVelocity.magnitude, transform.forward)))*GI_Math.MPSTOMPH; //speed in the forward-backward
				float sideSpeed = Mathf.Abs((Vector3.Dot(contactNormal*collInfo.relativeVelocity.magnitude, transform.right)))*GI_Math.MPSTOMPH; //speed in the left-right direction

				// For example, 25 mph forward gives 0.25, and 100 mph or more gives full volume.
				float crashVolume = Mathf.Clamp01(forwardSpeed/100);

				// For example, a relative speed of 60 mph gives 60/200*0.33+0.1 = 0.199.
				float screechVolume = speed/200 * 0.33f + 0.1f;
				
				float forwardDot = Vector3.Dot(-contactNormal, MyTransform.forward);
				// The clamp keeps Acos defined when rounding pushes the dot product just past ±1.
				// An angle of 0° means the reversed normal points along the car's forward axis,
				// and 180° means it points along the rear.
				float collisionAngle = Mathf.Acos(Mathf.Clamp(forwardDot, -1, 1)) * Mathf.Rad2Deg;
				
				// Under 60° is a frontal hit, over 120° is a rear hit, and 60° to 120° inclusive
				// is a side hit.
				if (collisionAngle < 60)
				{
					// For example, 30 mph head-on with forwardDot 1 gives 9; between 40° and 60°
					// the result is multiplied by 0.3 again.
					float frontalForce = forwardSpeed * SpeedDamageRatio * forwardDot;
					
					if (collisionAngle > 40)
					{
						frontalForce *= SpeedDamageRatio; //side on and front on can give similar damage
					}
					
					// Grows with the angle: a head-on hit gives 0, and 30 mph at 30° gives
					// 30*0.3*0.5 = 4.5.
					float brakingDamage = forwardSpeed * SpeedDamageRatio * (collisionAngle/60);

					if (forwardSpeed > MinDamageThreshold)
					{
						//lose speed
						MyCar.ApplyEngineDamage(frontalForce);
						MyCar.ApplyBrakingDamage(brakingDamage);
					}
					
					// For example, 25 mph applies one front body-damage step; over 40 mph adds a
					// second front step plus one step on each side.
					if (forwardSpeed > CrumpleSpeed)
					{
						//big crash
						if (MySoundController != null)
						{
							MySoundController.PlayBigCrash(crashVolume);
						}
						if (MyCrashParticleManager != null)
						{
							MyCrashParticleManager.AddCollision(collInfo.contacts[0].point, 1000);
						}

						MyCar.ApplyFrontBodyDamage();

						if (forwardSpeed > CrumpleSpeed*2)
						{
							//major crash
							MyCar.ApplyFrontBodyDamage();
							MyCar.ApplyLeftBodyDamage();
							MyCar.ApplyRightBodyDamage();
						}
					}else 
					{
						//small crash
						if (MyCrashParticleManager != null)
						{
							MyCrashParticleManager.AddCollision(collInfo.contacts[0].point, 15);
						}

						if (MySoundController != null)
						{
							MySoundController.PlaySmallCrash(crashVolume);
						}
						
						// Only small frontal hits call Stall; big frontal hits do not.
						MyCar.Stall(1.0f);
					}
					
				}else if (collisionAngle > 120)
				{
					float rearForce = forwardSpeed * SpeedDamageRatio * SpeedDamageRatio * forwardDot;
					
					if (collisionAngle < 130)
					{
						rearForce *= SpeedDamageRatio; //side on and rear on can give similar damage
					}
					
					// Rear hits use the same speed bands as frontal hits: one rear step above 20
					// mph and two above 40 mph.
					if (forwardSpeed > CrumpleSpeed)
					{
						//big crash
						if (MySoundController != null)
						{
							MySoundController.PlayBigCrash(crashVolume);
						}

						MyCar.ApplyRearBodyDamage();

						if (MyCrashParticleManager != null)
						{
							MyCrashParticleManager.AddCollision(collInfo.contacts[0].point, 1000);
						}
						
						if (forwardSpeed > CrumpleSpeed*2)
						{
							//major crash
							MyCar.ApplyRearBodyDamage();
						}
					}else 
					{
						//small crash
						if (MySoundController != null)
						{
							// A small rear hit only plays a sound and applies no damage or
							// particles.
							MySoundController.PlaySmallCrash(crashVolume);
						}
					}
					
				}else
				{
					//side-on crash
					float sideswipeDamage = 0;
					
					// Only barriers and cars get past the outer filter, so one of these two
					// branches always sets the damage.
					if (collInfo.gameObject.layer == BarrierLayer)
					{
						//wall
						sideswipeDamage = sideSpeed/2 * SpeedDamageRatio;
						
						MyCar.Stall(0.5f);
					}else if (collInfo.gameObject.layer == CarLayer)
					{
						//hit other car
						float sideswipeFactor = Mathf.Abs(Vector3.Dot(MyTransform.forward, collInfo.transform.forward));
						sideswipeDamage = sideSpeed * (1.0f - sideswipeFactor) * SpeedDamageRatio;
						sideswipeDamage += forwardSpeed * sideswipeFactor * SpeedDamageRatio;

					}
					MyCar.ApplySteeringDamage(sideswipeDamage);
					MyCar.ApplyBrakingDamage(sideswipeDamage*0.25f);
					

					if (MySoundController != null)
					{
						MySoundController.PlayMetalScreech(true, screechVolume);
						// Resetting the timer holds off Update's fade for the next 0.4 s.
						ScreechTimer = 0;
					}
					
					// Negative local x is the left side; x of exactly 0 counts as the right side.
					if (crashpoint.x < 0) //left hand side
					{
						AccumulatedLeftDamage += sideswipeDamage;
						
						// At most one step is applied per hit, so a single hit that adds 70
						// applies one step and moves the marker to the new total.
						if (AccumulatedLeftDamage - SideDamageStep > LeftDamageMarker)
						{
							MyCar.ApplyLeftBodyDamage();
							LeftDamageMarker = AccumulatedLeftDamage;
							
							if (MyCrashParticleManager != null)
							{
								MyCrashParticleManager.AddCollision(collInfo.contacts[0].point, 30);
							}
						}
					}else //right hand side
					{
						AccumulatedRightDamage += sideswipeDamage;
						
						if (AccumulatedRightDamage - SideDamageStep > RightDamageMarker)
						{
							MyCar.ApplyRightBodyDamage();
							RightDamageMarker = AccumulatedRightDamage;
							
							if (MyCrashParticleManager != null)
							{
								MyCrashParticleManager.AddCollision(collInfo.contacts[0].point, 30);
							}
						}
					}
				}
			}
		}
	}

	void OnCollisionStay(Collision collInfo)
	{
		if ((enabled) && (collInfo.contacts.Length > 0) && (collInfo.gameObject.layer != RoadLayer)) //avoid bank issues
		{
			if ((collInfo.gameObject.layer == BarrierLayer) || (collInfo.gameObject.layer == CarLayer))
			{
				float unityspeed = collInfo.relativeVelocity.magnitude; //metres per second
				float speed = unityspeed * GI_Math.MPSTOMPH;
				
				Vector3 crashpoint = MyTransform.InverseTransformPoint(collInfo.contacts[0].point);
				
				Vector3 contactNormal = collInfo.contacts[0].normal;
				contactNormal.Normalize();
				float screechVolume = speed/200 * 0.33f + 0.1f;
				
				float forwardDot = Vector3.Dot(-contactNormal, MyTransform.forward);
				float collisionAngle = Mathf.Acos(Mathf.Clamp(forwardDot, -1, 1)) * Mathf.Rad2Deg;
				
				// Only side contacts that last add damage; lasting front or rear contacts add
				// nothing.
				if ((collisionAngle >= 60) && (collisionAngle <= 120))
				{
					// This uses the car's own speed, not the relative speed used in the other
					// checks.
					if (MyRigidBody.velocity.magnitude > 10)
					{
					//side-on crash
						if (MySoundController != null)
						{
							MySoundController.PlayMetalScreech(true, screechVolume);
							ScreechTimer = 0;
						}
						
						// That is 0.003 per callback, so sustained scraping alone needs 10000
						// callbacks to pass one step of 30; no particles are spawned on this path.
						float continuousDamage = 0.01f * SpeedDamageRatio;
						MyCar.ApplySteeringDamage(continuousDamage);
						
						MyCar.ApplyBrakingDamage(continuousDamage);


						if (crashpoint.x < 0) //left hand side
						{
							AccumulatedLeftDamage += continuousDamage;
							
							if (AccumulatedLeftDamage - SideDamageStep > LeftDamageMarker)
							{
								MyCar.ApplyLeftBodyDamage();
								LeftDamageMarker = AccumulatedLeftDamage;
							}
						}else //right hand side
						{
							AccumulatedRightDamage += continuousDamage;
							
							if (AccumulatedRightDamage - SideDamageStep > RightDamageMarker)
							{
								MyCar.ApplyRightBodyDamage();
								RightDamageMarker = AccumulatedRightDamage;
							}
						}
					}
				}
			}
		}
	}
}
