using UnityEngine;

// Base of the car sensor triggers. The trigger object is a child of the car root, which holds
// the Rigidbody and the driver; only solid colliders of other cars are reported.
public abstract class CarTriggerBase : MonoBehaviour
{
	public ThreatRegion ColliderRegion;

	// Returns this car's driver of type T when other is a solid collider of another car, whose
	// root (the object holding its Rigidbody) is given in car; null otherwise.
	protected T Driver<T>(Collider other, out GameObject car) where T : Component
	{
		car = null;
		Transform myCar = transform.parent;
		Rigidbody body = other.attachedRigidbody;
		if (myCar == null || body == null || other.isTrigger || body.gameObject == myCar.gameObject)
			return null;
		car = body.gameObject;
		return myCar.GetComponent<T>();
	}
}
