using UnityEngine;

// Base of the car sensor triggers. The trigger object is a child of the car root, which holds
// the Rigidbody, the Car and the driver; only solid colliders of other cars are reported.
public abstract class CarTriggerBase : MonoBehaviour
{
	public ThreatRegion ColliderRegion;

	// Returns this car's driver of type T when other is a solid collider of another car (a Car on
	// the object holding its Rigidbody, the root given in car); null otherwise.
	protected T Driver<T>(Collider other, out GameObject car) where T : Component
	{
		car = null;
		Transform myCar = transform.parent;
		Rigidbody body = other.attachedRigidbody;
		if (body == null || other.isTrigger || body.gameObject == myCar.gameObject || body.GetComponent<Car>() == null)
			return null;
		car = body.gameObject;
		return myCar.GetComponent<T>();
	}
}
