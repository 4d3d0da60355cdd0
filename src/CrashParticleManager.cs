using UnityEngine;

// Scene singleton that throws sparks at crash points from the ParticleEmitter on itself or a
// child.
public class CrashParticleManager : MonoBehaviour
{
	public static CrashParticleManager Instance;
	private ParticleEmitter Sparks;

	void Awake()
	{
		Instance = this;
		Sparks = GetComponentInChildren<ParticleEmitter>();
	}

	public void AddCollision(Vector3 point, int amount)
	{
		if (Sparks == null)
			return;
		for (int i = 0; i < amount; i++)
		{
			// Sparks fly out and upwards at up to 5 m/s.
			Vector3 velocity = new Vector3(Random.Range(-5f, 5f), Random.Range(0f, 5f), Random.Range(-5f, 5f));
			Sparks.Emit(point, velocity, Random.Range(Sparks.minSize, Sparks.maxSize), Random.Range(Sparks.minEnergy, Sparks.maxEnergy), new Color(1f, 0.8f, 0.4f));
		}
	}
}
