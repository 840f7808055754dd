// Stand-in of the Unity engine: legacy particles. Nothing is simulated or drawn: an emitter keeps its
// settings and counts the particles emitted since it was last cleared.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minEmission = 50f, maxEmission = 50f;
		public Vector3 worldVelocity, rndVelocity;

		public int particleCount { get; private set; }

		public void Emit() { particleCount += (int)((minEmission + maxEmission) * 0.5f); }

		public void Emit(int count) { particleCount += count; }

		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { particleCount++; }

		public void ClearParticles() { particleCount = 0; }
	}

	public sealed class ParticleAnimator : Component
	{
		public Vector3 force;
	}
}
