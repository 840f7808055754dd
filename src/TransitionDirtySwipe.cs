/*
 * Spawns 80 dirt particle instances as children, placed along a curve by their index, and then
 * deactivates the whole object. When it is activated again, Update spins, grows and moves every
 * particle until 2.5 s of clamped time has passed, then stops. A Right swipe with screenScale set
 * uses screen-sized units and accelerating horizontal speed. The other setup branch runs only for
 * non-Right directions with screenScale off and moves particles vertically.
 */
using UnityEngine;

public class TransitionDirtySwipe : MonoBehaviour {

	public Transform dirtParticlePrefab;
	public Direction swipeDirection = Direction.Right;
	private Transform[] particles;
	private float[] particlesYI;
	private float[] particlesXI;
	private float[] offsets;
	private float[] speeds;
	private float time;
	private float scaleM = 2f;
	public bool screenScale = true;
	
	void Start() {
		particles = new Transform[80];
		particlesYI = new float[particles.Length];
		particlesXI = new float[particles.Length];
		offsets = new float[particles.Length];
		speeds = new float[particles.Length];
		Vector3 p = transform.position;
		if (swipeDirection == Direction.Right) {
			if (screenScale) {
				for (int i = 0; i < particles.Length; i++) {
					particles[i] = Instantiate(dirtParticlePrefab) as Transform;
					// Roughly a cubic ramp of index: i = 40 gives 0.495 × 0.51 × 0.51 ≈ 0.129, and
					// i = 79 gives about 0.99. Later particles are larger, start further left and
					// higher, and spin faster.
					float m = i*0.99f/particles.Length*(i*1.02f/particles.Length)*(i*1.02f/particles.Length);
					particles[i].localScale = Vector3.one*(0.06f+m*(4.12f));
					float sm = (Random.value*768) - 384;					
					// x starts at -368, shifts up to 2900 further left with m, and subtracts a
					// random amount up to 700. sm adds the same ±384 jitter to both x and y.
					particles[i].position = new Vector3((-368f)-(m*2900)+(sm)-(Random.value*700f),sm+(900f)*m, -100f-(10f)*m);
					particles[i].eulerAngles = new Vector3(0f,180f,m*360);
					particlesYI[i] = -Random.value*330;
					particlesXI[i] = -Random.value*3;
					offsets[i] = m;
					speeds[i] = 350+m*20+Random.value*100;
					particles[i].parent = transform;
				}
			}
		} else if (!screenScale) {
			for (int i = 0; i < particles.Length; i++) {
				particles[i] = Instantiate(dirtParticlePrefab) as Transform;
				float m = i*0.99f/particles.Length*(i*1.02f/particles.Length)*(i*1.02f/particles.Length);
				particles[i].localScale = Vector3.one*(0.003f+m*(0.009f));
				float sm = (Random.value*3) - 1.5f;					
				particles[i].position = p + new Vector3(sm,-(m*10) + sm*2 - Random.value*3,-2f-(1f)*m);
				particles[i].eulerAngles = new Vector3(0f,180f,m*360);
				particlesYI[i] = 0+m*1+Random.value*1;
				particlesXI[i] = 0.5f - Random.value*1;
				offsets[i] = m;
				speeds[i] = 0.2f+Random.value*0.2f;
				particles[i].parent = transform;
				scaleM = 1.4f;
			}
		}
		// Start runs only once, so activating the object later reuses these particles instead of
		// spawning new ones.
		gameObject.SetActiveRecursively(false);
	}
	
	void Update () {
		// Clamping dt to 0.0333 keeps a long frame from throwing the particles far in a single
		// step.
		float dt = Mathf.Clamp(Time.deltaTime, 0f, 0.0333f);
		if (swipeDirection == Direction.Right) {
			for (int i = 0; i < particles.Length; i++) {
				particlesXI[i] *= (1f-dt*0.2f);
				particlesYI[i] *= (1f-dt*0.2f);	
				// Speed grows by its own size times dt each frame, which is roughly exponential: a
				// start of 350–470 ends about 12 times faster after 2.5 s.
				speeds[i] += (speeds[i]*dt);
				particles[i].Rotate(0f,0f,(0.2f+offsets[i])*650*dt);
				particles[i].Translate((speeds[i] + particlesXI[i])*dt,(particlesYI[i] )*dt,0f,Space.World);
				// Scale multiplies by (1 + dt × scaleM) each frame, which is about e^(2t) for the
				// default scaleM of 2.
				particles[i].localScale *= 1f+dt*scaleM;
			}
		} else {
			for (int i = 0; i < particles.Length; i++) {
				particlesXI[i] *= (1f-dt*0.2f);
				particlesYI[i] *= (1f-dt*0.2f);	
				particles[i].Rotate(0f,0f,(0.2f+offsets[i])*650*dt);
				particles[i].Translate((particlesXI[i])*dt,(speeds[i] + particlesYI[i] )*dt,0f,Space.World);
				particles[i].localScale *= 1f+dt*scaleM;
			}
		}
		time += dt;
		// After 2.5 s the component disables itself and the particles stay where they stopped.
		if (time > 2.5f) {
			enabled = false;
		}
	}
}
