// Stand-in of the 2D sprite library (SpriteRoot and Sprite): a sprite keeps its size, pixel
// rectangle, colour, anchor and offset in a four-corner mesh of its own (vertices, UVs, colours),
// with the UVs worked out from the pixel rectangle and the size of its material's texture. It draws
// nothing.
using UnityEngine;

// What every sprite has: size, colour, anchor, offset, camera and its mesh.
public abstract class SpriteRoot : MonoBehaviour
{
	// Which point of the sprite sits at its transform's position.
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		LOWER_LEFT,
		LOWER_CENTER,
		LOWER_RIGHT,
		// Placed by the offset alone, from the upper left corner.
		CUSTOM,
		BOTTOM_LEFT = LOWER_LEFT,
		BOTTOM_RIGHT = LOWER_RIGHT
	}

	public float width;
	public float height;
	public Vector3 offset;
	public Color color = Color.white;
	public ANCHOR_METHOD anchor;
	public Camera renderCamera;

	// UV units per pixel of the material's texture; zero until a texture is known.
	protected Vector2 pixelsToUVs;
	private Mesh mesh;

	protected virtual void Awake()
	{
		GetMesh();
	}

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
		CalcSize();
	}

	public void SetOffset(Vector3 o)
	{
		offset = o;
		CalcSize();
	}

	// Puts the mesh corners where width, height, anchor and offset say.
	public void CalcSize()
	{
		float left = 0f;
		float top = 0f;
		switch (anchor) {
		case ANCHOR_METHOD.UPPER_CENTER:
		case ANCHOR_METHOD.MIDDLE_CENTER:
		case ANCHOR_METHOD.LOWER_CENTER:
			left = -width / 2f;
			break;
		case ANCHOR_METHOD.UPPER_RIGHT:
		case ANCHOR_METHOD.MIDDLE_RIGHT:
		case ANCHOR_METHOD.LOWER_RIGHT:
			left = -width;
			break;
		}
		switch (anchor) {
		case ANCHOR_METHOD.MIDDLE_LEFT:
		case ANCHOR_METHOD.MIDDLE_CENTER:
		case ANCHOR_METHOD.MIDDLE_RIGHT:
			top = height / 2f;
			break;
		case ANCHOR_METHOD.LOWER_LEFT:
		case ANCHOR_METHOD.LOWER_CENTER:
		case ANCHOR_METHOD.LOWER_RIGHT:
			top = height;
			break;
		}
		// Upper left, lower left, lower right, upper right.
		GetMesh().vertices = new Vector3[] {
			new Vector3(left, top, 0f) + offset,
			new Vector3(left, top - height, 0f) + offset,
			new Vector3(left + width, top - height, 0f) + offset,
			new Vector3(left + width, top, 0f) + offset
		};
	}

	public void SetColor(Color c)
	{
		color = c;
		GetMesh().colors = new Color[] { c, c, c, c };
	}

	public void SetPixelToUV(Texture texture)
	{
		pixelsToUVs = new Vector2(1f / texture.width, 1f / texture.height);
	}

	// Writes the UV rectangle to the mesh corners, in the order CalcSize uses.
	protected void SetUVs(Rect uvs)
	{
		GetMesh().uv = new Vector2[] {
			new Vector2(uvs.x, uvs.y + uvs.height),
			new Vector2(uvs.x, uvs.y),
			new Vector2(uvs.x + uvs.width, uvs.y),
			new Vector2(uvs.x + uvs.width, uvs.y + uvs.height)
		};
	}

	// Frees the sprite's mesh and destroys its object.
	public void DestroySelf()
	{
		if (mesh != null) {
			Destroy(mesh);
		}
		Destroy(gameObject);
	}

	// The mesh is made on first use, with the filter and renderer it needs.
	protected Mesh GetMesh()
	{
		if (mesh == null) {
			if (GetComponent<MeshRenderer>() == null) {
				gameObject.AddComponent<MeshRenderer>();
			}
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null) {
				filter = gameObject.AddComponent<MeshFilter>();
			}
			if (filter.sharedMesh == null) {
				filter.sharedMesh = new Mesh();
			}
			mesh = filter.sharedMesh;
		}
		return mesh;
	}
}

// A sprite that shows one rectangle of its texture, given in pixels: lowerLeftPixel is the lower
// left corner counted from the texture's upper left, so y grows downwards; pixelDimensions is the
// rectangle's size.
public class Sprite : SpriteRoot
{
	public Vector2 lowerLeftPixel;
	public Vector2 pixelDimensions;

	protected override void Awake()
	{
		base.Awake();
		Setup();
	}

	// Rebuilds the mesh from the current values and the texture of the material.
	public void Setup()
	{
		GetMesh();
		Material material = GetComponent<MeshRenderer>().sharedMaterial;
		if (material != null && material.mainTexture != null) {
			SetPixelToUV(material.mainTexture);
		}
		CalcSize();
		SetColor(color);
		UpdateUVs();
	}

	public void Setup(float w, float h, Vector2 lowerLeft, Vector2 dimensions, Material material)
	{
		width = w;
		height = h;
		lowerLeftPixel = lowerLeft;
		pixelDimensions = dimensions;
		GetMesh();
		GetComponent<MeshRenderer>().sharedMaterial = material;
		Setup();
	}

	public void SetLowerLeftPixel(Vector2 lowerLeft)
	{
		lowerLeftPixel = lowerLeft;
		UpdateUVs();
	}

	public void SetLowerLeftPixel(int x, int y)
	{
		SetLowerLeftPixel(new Vector2(x, y));
	}

	public void SetPixelDimensions(Vector2 dimensions)
	{
		pixelDimensions = dimensions;
		UpdateUVs();
	}

	public void SetPixelDimensions(int x, int y)
	{
		SetPixelDimensions(new Vector2(x, y));
	}

	// With a 256 x 256 texture, lowerLeftPixel (64, 128) and pixelDimensions (32, 32) give the UV
	// rectangle x 0.25, y 0.5, width and height 0.125.
	public void UpdateUVs()
	{
		SetUVs(new Rect(lowerLeftPixel.x * pixelsToUVs.x,
			1f - lowerLeftPixel.y * pixelsToUVs.y,
			pixelDimensions.x * pixelsToUVs.x,
			pixelDimensions.y * pixelsToUVs.y));
	}
}
