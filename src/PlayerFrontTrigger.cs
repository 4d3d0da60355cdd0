/*
 * While a collider stays inside, tells that collider's GI_RaceDriverController, if one is found,
 * of a front threat.
 */
using UnityEngine;

public class PlayerFrontTrigger : CarTriggerBase
{
	void OnTriggerStay(Collider other)
	{
		GameObject car;
		GI_RaceDriverController driver = Driver<GI_RaceDriverController>(other, out car);
		if (driver != null)
			driver.RegisterFrontThreat();
	}
}
