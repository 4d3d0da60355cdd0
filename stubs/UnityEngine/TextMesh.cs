// Stand-in for Unity's TextMesh and legacy ParticleEmitter: text and emitter settings; Emit only counts particles.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text = "";
	}

	public class ParticleEmitter : Component
	{
		public float minSize = 0.1f, maxSize = 0.1f;
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minEmission = 50f, maxEmission = 50f;
		public Vector3 localVelocity, worldVelocity;

		// Particles emitted so far (for the host and tests).
		public int EmittedCount;

		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { EmittedCount++; }
	}
}
