// Stand-in of the Unity engine: legacy particles. Nothing is simulated or drawn: an emitter keeps its
// settings.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minEmission = 50f, maxEmission = 50f;
		public Vector3 worldVelocity, rndVelocity;

		public void Emit() { }

		public void Emit(int count) { }

		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { }

		public void ClearParticles() { }
	}

	public sealed class ParticleAnimator : Component
	{
		public Vector3 force;
	}
}
