/*
 * Shows an item on a weapon model. Awake caches the mesh filter and renderer, and ReplaceItem then
 * swaps in the item's mesh, material and name. Awake must run before any replacement.
 */
using UnityEngine;


[AddComponentMenu("Weapons/Weapon")]
public class Weapon : MonoBehaviour {


	protected MeshRenderer meshRenderer;
	protected MeshFilter meshFilter;
	
	protected Color colorFire = new Color (0.9f, 0.2f, 0f);
	protected Color colorPoison = new Color (0.2f, 0.9f, 0.0f);
	protected Color colorIce = new Color (0.1f, 0.3f, 0.8f);
	protected Color colorEtherial = new Color (0.6f, 0f, 0.8f);
	protected Color colorNormal = new Color (0.35f, 0.52f, 0.6f);
	protected Color colorCriticals = new Color (0.5f, 0.5f, 0.5f);
	protected Color colorVampiric = new Color (0.9f, 0f, 0.1f);


	protected virtual void Awake () {
		meshFilter = GetComponent (typeof (MeshFilter)) as MeshFilter;
		meshRenderer = GetComponent (typeof (MeshRenderer)) as MeshRenderer;
	}


	public virtual void ReplaceItem (Item item) {
		ReplaceMesh (item.GetMesh());
		ReplaceMaterial (item.GetMaterial() );
		
		name = item.name;
	}

	public void ReplaceMesh (Mesh mesh) {
		meshFilter.mesh = mesh;
	}

	public void ReplaceMaterial (Material material) {
		meshRenderer.material = material;
	}


	/// <summary>
	/// Does nothing here, so a position change has no effect unless a subclass overrides it.
	/// </summary>
	public virtual void SetPositionChange (Vector3 pos) {

	}

	public virtual void Reactivate () {
		enabled = true;
	}

}
