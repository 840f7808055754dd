using UnityEngine;

/// <summary>
/// One glyph's pixel size and lower-left corner on a sprite sheet. ToString gives the character
/// string.
/// </summary>
[System.Serializable]
public class Character {
	public string Char;
	public Vector2 PixelDimensions;
	public Vector2 LowerLeftPixel;
	
	public override string ToString() {
		return Char;
	}
}

/// <summary>
/// Holds only serialized glyph data and does no per-frame work.
/// </summary>
public class SpriteFont : MonoBehaviour {
	public Character[] characters;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
