/*
 * Runs pooled gore fragments that fly out, spin, bounce on the ground and then shrink away.
 * GibHolder calls SetupGib on prefab pieces to record their layout and mesh. It then calls the
 * first Restart on inactive instances with a world offset, mesh and material. The second Restart
 * blows an existing child piece away from a center point. Update integrates gravity, ground
 * bounces and spin damping, and hides the piece when its size timer reaches zero.
 */
using UnityEngine;

[AddComponentMenu("Effect/Gib")]
public class Gib : MonoBehaviour {
	/// <summary>
	/// Filled by SetupGib and read by GibHolder from prefab pieces to place each spawned fragment.
	/// </summary>
	public Vector3 localPosition;
	
	private float xI;
	private float zI;
	private float yI;
	
	private float xScale;
	private float zScale;
	private float yScale;
	
	private float x;
	private float z;
	private float y;
	
	private float rXI;
	private float rYI;
	private float rZI;
	
	private float rX;
	private float rY;
	private float rZ;
	
	public MeshFilter meshF;
	
	public Mesh mesh;
	private float t;
	
	public Vector3 localScale = Vector3.one;
	
	/// <summary>
	/// A countdown that starts at 2.5 and loses 2 per second. Clamped to 0–1, it gives the scale
	/// factor: full size for 0.75 s, shrinking over the next 0.5 s, and hidden at 1.25 s.
	/// </summary>
	private float scaleM = 1;
	private float scaleMUse = 1;
	
	public float radius = 0.2f;
	private float internalRadius = 0.2f;
	
	public Mesh GetMesh () {
		return mesh;
	}
	
	/// <summary>
	/// localPosition here is the world offset of the piece from the explosion point. Each
	/// horizontal velocity is a random value in [-1, 1] plus that offset, times force, plus the
	/// base velocity. Pieces higher in the holder are thrown up harder.
	/// </summary>
	public void Restart (Vector3 localPosition,
							Mesh mesh, Material material,
							float force, float xI1, float zI1, float rI) 
	{
		renderer.sharedMaterial = material;
		
		meshF.mesh = mesh;
		
		xScale = transform.localScale.x;
		yScale = transform.localScale.y;
		zScale = transform.localScale.z;
		
		x = (transform.position.x);
		z = (transform.position.z);
		y = (transform.position.y);
		
		xI = ((Random.value*2-1)+localPosition.x)*force + xI1;
		zI = ((Random.value*2-1)+localPosition.z)*force + zI1;
		yI = 3.2f + force*3f + (localPosition.y*2) * force * yScale;
		
		rY = transform.localEulerAngles.y;
		rXI = (Random.value*2-1)*rI;
		rZI = (Random.value*2-1)*rI;
		// A Y spin rate is chosen only when rI is above 180, and is then at most half of rI.
		if (rI > 180) rYI = (Random.value*2-1)*(rI*0.5f);
		
		// The ground height used for resting and bouncing scales with the piece's own y scale.
		internalRadius = radius*yScale;
		
		// One step is taken at once with this frame's time. The transform itself is not moved
		// until the next Update.
		t = Mathf.Clamp (Time.deltaTime, 0f, 0.045f);
		x += xI * t;
		z += zI * t;
		y += yI * t;

		rX = transform.eulerAngles.x;
		rZ = transform.eulerAngles.z;
		rY = transform.eulerAngles.y;
		rX += rXI * t;
		rZ += rZI * t;
		
		scaleM = 2.5f;
		scaleMUse = 1;
		
		gameObject.active = true;
	}
	
	/// <summary>
	/// Detaches the piece from its parent and pushes it away from center, with speed proportional
	/// to its distance from that point.
	/// </summary>
	public void Restart (Vector3 center, float force, float rI) {
		transform.parent = null;
		
		Vector3 dV = transform.position-center;
		
		xI = force*dV.x;
		zI = force*dV.z;
		yI = 2.2f + force*1.2f;
	
		rY = transform.localEulerAngles.y;
		
		xScale = transform.localScale.x;
		yScale = transform.localScale.y;
		zScale = transform.localScale.z;
		
		x = (transform.position.x);
		z = (transform.position.z);
		y = (transform.position.y);
		
		rXI = (Random.value*2-1)*rI;
		rZI = (Random.value*2-1)*rI;
		if (rI > 180) rYI = (Random.value*2-1)*(rI*0.5f);
		
		t = Mathf.Clamp (Time.deltaTime, 0f, 0.045f);
		x += xI * t;
		z += zI * t;
		y += yI * t;

		rX = transform.eulerAngles.x;
		rZ = transform.eulerAngles.z;
		rY = transform.eulerAngles.y;
		rX += rXI * t;
		rZ += rZI * t;
		
		scaleM = 2.5f;
		scaleMUse = 1;
		
		gameObject.active = true;
	}
	
	void Awake () {
		gameObject.active = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Gravity is 15 units per second squared, with the frame time capped at 0.045 s.
		t = Mathf.Clamp (Time.deltaTime, 0f, 0.045f);
		
		yI -= 15f*t;
		
		x += xI * t;
		z += zI * t;
		y += yI * t;
		
		scaleM -= t*2;
		
		// At the ground, a piece falling faster than 1 bounces: vertical speed reverses at 60%,
		// horizontal speed drops to 40%, and spin halves. Slower pieces rest at internalRadius
		// with their X and Z spin stopped.
		if (y <= internalRadius) {
			if (yI < -1) {
				yI *= -0.6f;
				xI *= 0.4f;
				zI *= 0.4f;
				
				rX += rXI*t*5;
				rZ += rZI*t*5;
				
				rXI *= 0.5f;
				rZI *= 0.5f;
			}
			else {
				y = internalRadius;
				rZI = 0;
				rXI = 0;
			}
		}
		
		scaleMUse = Mathf.Clamp (scaleM, 0, 1);
		
		if (scaleM > 0) {
			transform.localScale = new Vector3(
										xScale*scaleMUse, yScale*scaleMUse, zScale*scaleMUse);
			// Spin rates lose a fraction t each frame, so they slow smoothly while the piece is
			// visible.
			rXI *= 1-t;
			rYI *= 1-t;
			rZI *= 1-t;
		
			rX += rXI * t;
			rY += rYI * t;
			rZ += rZI * t;
			
			transform.position = new Vector3(x,y,z);
			transform.eulerAngles = new Vector3(rX,rY,rZ);
		}
		else {
			gameObject.active = false;
		}
	}
	
	/// <summary>
	/// Has to run on prefab pieces before a GibHolder Restart reads their localPosition and mesh.
	/// </summary>
	public void SetupGib () {
		localPosition = transform.localPosition;
		meshF = (MeshFilter) GetComponent (typeof (MeshFilter));
		mesh = meshF.sharedMesh;
	}

	public void DestroySelf () {
		if (mesh != null) {
			mesh = null;
		}
		
		if (meshF != null) {
			meshF.mesh = null;
			Destroy(meshF);
		}
		
		Destroy(gameObject);
	}
}
