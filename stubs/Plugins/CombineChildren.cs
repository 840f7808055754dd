// Stand-in of the mesh-combining script (it merges its children's meshes into a few large ones):
// it combines nothing and draws nothing.
using UnityEngine;

public class CombineChildren : MonoBehaviour
{
	// Frees the combined meshes. None are made here, so there is nothing to free; LevelGenerator
	// destroys the object itself right after this call.
	public void DestroySelf()
	{
	}
}
