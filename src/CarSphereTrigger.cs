using UnityEngine;

// Nearby cars feed the AI's lane speeds and collision prediction; on the player's car (no AI
// driver) it does nothing.
public class CarSphereTrigger : CarTriggerBase
{
	void OnTriggerStay(Collider other)
	{
		GameObject car;
		GI_RaceDriverAIController ai = Driver<GI_RaceDriverAIController>(other, out car);
		if (ai == null)
			return;
		ai.RegisterLaneSpeed(car);
		ai.RegisterInterest(car, other, collider);
	}
}
