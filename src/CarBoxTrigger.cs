/*
 * While a collider stays inside, reports that collider's car to its AI driver as a threat in this
 * trigger's region, using RegisterFrontThreat for Front and Merge. A collider with no AI driver is
 * ignored.
 */
using UnityEngine;

public class CarBoxTrigger : CarTriggerBase
{
	void OnTriggerStay(Collider other)
	{
		GameObject car;
		GI_RaceDriverAIController ai = Driver<GI_RaceDriverAIController>(other, out car);
		if (ai == null)
			return;
		if (ColliderRegion == ThreatRegion.Front || ColliderRegion == ThreatRegion.Merge)
			ai.RegisterFrontThreat(ColliderRegion, car, other, collider);
		else
			ai.RegisterThreat(ColliderRegion, car, other, collider);
	}
}
