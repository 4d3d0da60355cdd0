using UnityEngine;

public class CarLongRangeTrigger : CarTriggerBase
{
	void OnTriggerStay(Collider other)
	{
		GameObject car;
		GI_RaceDriverAIController ai = Driver<GI_RaceDriverAIController>(other, out car);
		if (ai != null)
			ai.RegisterThreat(ThreatRegion.LongRange, car, other, collider);
	}
}
