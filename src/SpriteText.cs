using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is an efficient 2D font based on the sprite framework.
/// It uses a single mesh for entire strings to reduce the overhead.
///
/// The text mesh for this script is generated in the editor.
/// Changing the aspect of the text (through text, size, or font)
/// incurs no additional overhead.
/// 
/// Note: 
/// you need glyph details from the TextSheet as texel sizes, 
/// not relative values. (SpriteText defines relative values)
/// </summary>
public class SpriteText : MonoBehaviour {
	public TextSheet textSheet;
	public string fontName = "Arial18";
	public		Alignment alignment = Alignment.TopLeft;
	public		bool capitalize = false;
	public		string text = "123ABC";
	public		string textCode = string.Empty;
	public		Color color = Color.grey;
	public		float wrapWidth = 0;
	public		bool persistent = false;
	[HideInInspector]
	public		int objectID = -1;
	private		bool isSetup = false;
	protected	bool justEnglishCharacters = true;
	protected	int materialsCount = 1;
	public		bool forceKeepWordsTogether = false;
	protected	bool keepWordsTogether;

	private		Mesh		_mesh;
	private		int			_lastLetterCount = 0;
	private		string		_lastText = string.Empty;
	private		Color		_lastColor = Color.white;
	private		Alignment	_lastAlignment = Alignment.TopLeft;
	private		string		_lastFontName = string.Empty;
	private		float		_lastWrapWidth = -1.0f;
	private		TextSheet	_lastTextSheet = null;
	private		Vector3[]	_vertices;
	private		Color[]		_colors;
	private		Vector2[]	_uvs;
	private		List<int>[]	_faces;
	private		Vector2		_actualSize;
	private		float		_alpha = 1;
	private		bool		_isUpdating = false;
	private		MeshRenderer _renderer;
	private		Vector3 _zeroVector = Vector3.zero;

	// Setup is called at application start
	void Awake() {
		Setup();
		if (Language.CurrentLanguage() != Platform.language) {
			Language.SwitchLanguage(Platform.language);
		}
		textSheet.SetupLanguage(Platform.language, false);
		// Japanese may break a line between any two foreign glyphs unless forceKeepWordsTogether
		// is set.
		if (Language.CurrentLanguage() == LanguageCode.JA && !forceKeepWordsTogether) {
			keepWordsTogether = false;
		} else {
			keepWordsTogether = true;
		}
	}

	public void Setup() {
		if (!isSetup) {
			isSetup = true;
			_renderer = GetComponent<MeshRenderer>();
			GetMesh(false);
			// The stored ID is refreshed only after GetMesh has compared it with this object's
			// instance ID.
			if (objectID != -1) {
				objectID = gameObject.GetInstanceID();
			}
			if (Platform.language == LanguageCode.KO) {
				justEnglishCharacters = false;
				// Korean and Japanese use several materials, one submesh each; materialsCount must
				// match the renderer's material count or SetTriangles will target missing
				// submeshes.
				_renderer.sharedMaterials = textSheet.GetMaterials(LanguageCode.KO);
				materialsCount = _renderer.sharedMaterials.Length;
			} else if (Platform.language == LanguageCode.JA) {
				justEnglishCharacters = false;
				_renderer.sharedMaterials = textSheet.GetMaterials(LanguageCode.JA);
				materialsCount = _renderer.sharedMaterials.Length;
			}
		}
	}

	// Start is called at application start
	void Start () {
		if (textCode.Length > 0) {
			if(Language.CurrentLanguage()==LanguageCode.EN) {
				Language.SwitchLanguage(Platform.language);
			}
		}
		if (textCode.Length > 0) {
			Debug.Log("Materials " + materialsCount);
			// The text field is set first, so the Text setter sees no change and does not rebuild;
			// the UpdateMesh call below does the rebuild.
			text = Language.Get(textCode);
			Text = text;
			
			Debug.Log("Switch text " + text);
			string s = "Unicode = ";
			for(int i=0;i<text.Length;i++) {
				s = s + " " + (int) text[i];
			}
			Debug.Log(s);
		}
		UpdateMesh();
		if (persistent) {
			DontDestroyOnLoad(_mesh);
		}
	}

	// If we're reloading a scene, we'll want to create a new mesh to be assigned to the MeshFilter
	// Otherwise, we may use an existing mesh (unless we don't have one yet)

	private void GetMesh(bool forceRecreate) {
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (objectID == -1 || (objectID == gameObject.GetInstanceID() && !forceRecreate)) {
			// A stored objectID that differs from this object's instance ID means the component
			// was duplicated or the scene reloaded, so it gets its own mesh instead of sharing the
			// copied one.
			if (meshFilter.sharedMesh == null) {
				meshFilter.sharedMesh = new Mesh();
			}
		} else {
			meshFilter.sharedMesh = new Mesh();
		}
		// Recording the ID here makes later non-forced calls reuse the mesh this call assigned.
		objectID = gameObject.GetInstanceID();
		_mesh = meshFilter.sharedMesh;
	}

	// This method is invoked by the editor to draw on-screen alignment guidelines
	void OnDrawGizmosSelected() {
		OnDrawGizmos();

		float top = 0;
		float bottom = 0;
		float left = 0;
		float right = 0;

		switch (alignment) {
			case Alignment.TopLeft:
			case Alignment.MiddleLeft:
			case Alignment.BottomLeft:
				left = 0;
				right = wrapWidth * transform.localScale.x;
				break;
			case Alignment.TopCenter:
			case Alignment.MiddleCenter:
			case Alignment.BottomCenter:
				left = -wrapWidth / 2.0f * transform.localScale.x;
				right = wrapWidth / 2.0f * transform.localScale.x;
				break;
			case Alignment.TopRight:
			case Alignment.MiddleRight:
			case Alignment.BottomRight:
				left = -wrapWidth * transform.localScale.x;
				right = 0;
				break;
		}

		switch (alignment) {
			case Alignment.TopLeft:
			case Alignment.TopCenter:
			case Alignment.TopRight:
				top = 0;
				bottom = -_actualSize.y;
				break;
			case Alignment.MiddleLeft:
			case Alignment.MiddleCenter:
			case Alignment.MiddleRight:
				top = _actualSize.y / 2;
				bottom = -_actualSize.y / 2;
				break;
			case Alignment.BottomLeft:
			case Alignment.BottomCenter:
			case Alignment.BottomRight:
				top = _actualSize.y;
				bottom = 0;
				break;
		}

		// Centered text with no wrap width has no meaningful edge, so no line is drawn.
		if (wrapWidth > 0 || (alignment != Alignment.TopCenter && alignment != Alignment.MiddleCenter && alignment != Alignment.BottomCenter)) {
			Gizmos.DrawLine(transform.position + new Vector3(left, top), transform.position + new Vector3(left, bottom));
		}
		if (wrapWidth > 0) {
			Gizmos.DrawLine(transform.position + new Vector3(right, top), transform.position + new Vector3(right, bottom));
		}
	}

	// This method is invoked by the editor each time we modify our scene
	void OnDrawGizmos() {
		if (!Application.isPlaying) {
			bool update = false;

			if (text != _lastText) {
				update = true;
				if (capitalize) {
					text = text.ToUpper();
				}
				_lastText = text;
			}
			if (color != _lastColor) {
				update = true;
				_lastColor = color;
			}
			if (fontName != _lastFontName) {
				update = true;
				_lastFontName = fontName;
			}
			if (alignment != _lastAlignment) {
				update = true;
				_lastAlignment = alignment;
			}
			if (wrapWidth != _lastWrapWidth) {
				update = true;
				_lastWrapWidth = wrapWidth;
			}
			if (textSheet != _lastTextSheet) {
				update = true;
				_lastTextSheet = textSheet;
			}

			if (update) {
				UpdateMesh();
			}
		}
	}

	// These methods allow us to make multiple text modifications efficiently by bracketing our update calls
	public void BeginUpdate() {
		_isUpdating = true;
	}

	public void EndUpdate() {
		_isUpdating = false;
		UpdateMesh();
	}

	public void Redraw() {
		UpdateMesh();
	}

	// This method is called after setting the text sheet manually, in game
	// because it needs to recreate the mesh

	public void Reset() {
		GetMesh(true);
		UpdateMesh();
	}

	// These properties allow us to dynamically read and set relevant attributes of our font in runtime and editor

	public Vector2 ActualSize {
		get { return this._actualSize; }
	}

	public string Text {
		get { return text; }
		set {
			if (text != value) {
				if (capitalize == false) {	
					text = value;
				} else {
					text = value.ToUpper();
				}
				if (!isSetup) {
					Setup();
				}
				UpdateMesh();
			}
		}
	}

	public Color Color {
		get { return color; }
		set {
			if (color != value) {
				color = value;
				UpdateColor();
			}
		}
	}

	public float Alpha {
		get { return _alpha; }
		set {
			if (_alpha != value) {
				_alpha = value;
				color.a = _alpha;
				UpdateAlpha();
			}
		}
	}

	public Alignment Alignment {
		get { return alignment; }
		set {
			if (alignment != value) {
				alignment = value;
				UpdateMesh();
			}
		}
	}

	public bool IsVisible {
		get { return _renderer.enabled; }
		set { _renderer.enabled = value; }
	}

	public float WrapWidth {
		get { return wrapWidth; }
		set {
			if (wrapWidth != value) {
				wrapWidth = value;
				UpdateMesh();
			}
		}
	}

	// This method fills all mesh attributes (vertices, uvs, etc)
	private void UpdateMesh() {
		if (_isUpdating) {
			return;
		}
		
		if(_mesh==null) {
			GetMesh(false);
		}

		if(_mesh!=null) {
			TextFont font = null;
			if (textSheet != null) {
				font = textSheet.GetFont(fontName);
			}
			if (font == null) return;

			// Distance between baselines, for example maxHeight 14 + maxDepth 4 + lineSpacing 2 =
			// 20 units per line.
			float lineHeight = font.maxHeight + font.maxDepth + font.lineSpacing;

			int letters = text.Length;

			// Buffers are reused while the length stays the same, so every quad is reset to zero
			// below; markup, spaces and line breaks keep degenerate zero-size quads.
			if (letters != _lastLetterCount) {
				_vertices = new Vector3[letters * 4];
				_colors = new Color[letters * 4];
				_uvs = new Vector2[letters * 4];
				_lastLetterCount = letters;
			}
			// Triangle lists are rebuilt on every call, one per material; foreignIndex chooses
			// which submesh a glyph goes into.
			_faces = new List<int>[materialsCount];
			for ( int i =0 ; i < materialsCount; i++) {
				_faces[i] = new List<int>();
			}
			float actualX = 0;
			float startX = 0;
			int startIndex = 0;
			float startWordX = 0;
			int startLineIndex = 0;
			float startLineX = 0;
			int colorStartLetter = -1;
			Color letterColor = color;
			
			// Giving these variables an optimized initial value
			Glyph currentGlyph = null;
			if(letters>0) currentGlyph = font.GetGlyph(text[0]);

			Glyph nextGlyph = currentGlyph;

			if (letters > 0) {	
				for (int i = 0; i < letters; i++) {
					_vertices[i*4  ] = _zeroVector;
					_vertices[i*4+1] = _zeroVector;
					_vertices[i*4+2] = _zeroVector;
					_vertices[i*4+3] = _zeroVector;

					currentGlyph = nextGlyph;
					nextGlyph = null;

					// Looks one character ahead for kerning; spaces and line breaks have no glyph,
					// so no spacing pair is applied across them.
					if (i < letters - 1) {
						char currentChar = text[i + 1];
						if (currentChar!=' ' && currentChar!='\n' && currentChar!='\r') {
							nextGlyph = font.GetGlyph(currentChar);
						}
					}
					
					// Text between '<' and '>' names a TextStyle whose color applies until the
					// next tag; "<>" or an unknown name goes back to the base color. Tag
					// characters are never drawn.
					if (text[i] == '>') {
						letterColor = color;
						if (textSheet != null && colorStartLetter > -1) {
							// With capitalize on, the style name was uppercased together with the
							// text, so it is lowercased again before lookup.
							string styleName = text.Substring(colorStartLetter, i - colorStartLetter);
							if (capitalize) {
								styleName = styleName.ToLower();
							}
							TextStyle st = textSheet.GetStyle(styleName);
							if (st != null) {
								letterColor = st.color;
							}
						}
						colorStartLetter = -1;
					} else {
						if (colorStartLetter > -1) {
						} else {
							if (text[i] == '<') {
								colorStartLetter = i + 1;
							} else {
								if (text[i]=='\r') {
									// blank characters do nothing
								} else if (text[i] == '\n') {
									// Gather all quads between startIndex and i and decide alignment
									AlignLine(startLineIndex, i - startLineIndex, startLineX, actualX);
									// New line. Back to the left margin, down one line, this word belongs to
									// this line, next word will start fresh on a new line.
									actualX = 0;
									startX -= lineHeight;
									startIndex = i;
									startWordX = actualX;
									
									startLineIndex = i;
									startLineX = actualX;
								} else if ( i < text.Length-1 && text[i]=="\\"[0] && text[i+1]=="N"[0]) { // ugly EDITOR workaround to make new line
									AlignLine(startLineIndex, i - startLineIndex, startLineX, actualX);
									// New line. Back to the left margin, down one line, this word belongs to
									// this line, next word will start fresh on a new line.
									actualX = 0;
									startX -= lineHeight;
									i++;
									nextGlyph = null;
									if (i < letters - 1 && text[i + 1]!=' ' && text[i + 1]!='\n' && text[i + 1]!='\r') {
										nextGlyph = font.GetGlyph(text[i + 1]);
									}
									startIndex = i;
									startWordX = actualX;
									
									startLineIndex = i;
									startLineX = actualX;
								}
								else if (text[i] == ' ') {
									actualX += font.spaceWidth;
									startIndex = i;
									startWordX = actualX;
								} else {
									// Get details from the font
									Vector2 size;
									Rect uvRect;
									float serif;
									int foreignIndex = 0;
									// Codes below 2000 come from the main glyph table; higher
									// codes use the foreign sheets, which also set the submesh
									// index.
									if (text[i] < 2000) {
										font.GetGlyphDetails(currentGlyph, textSheet.sheetSize, out size, out uvRect, out serif);
									} else {
										font.GetForeignGlyphDetails(text[i], textSheet.sheetSize, out size, out uvRect, out serif, ref foreignIndex);
									}

									if (wrapWidth > 0 && (actualX + size.x) > wrapWidth) {
										// Wrapping moves the whole current word down a line.
										// Foreign text with keepWordsTogether off instead breaks
										// right at this glyph.
										if (keepWordsTogether || (i > 3 && text[i] < 2000 && text[i-1]<2000)) {
											// Word wrap: New line. Back to the left margin, down one line, current word goes to new line
											MoveWordToNextLine(startIndex, i-startIndex, startWordX, lineHeight);
											// The trailing space is left out of the width so
											// alignment ignores it.
											AlignLine(startLineIndex, startIndex - startLineIndex, startLineX, startWordX - font.spaceWidth);
											// The remaining x is now measured from the word's
											// start, because the word begins at the left margin.
											actualX -= startWordX;
											startX -= lineHeight;
											startLineIndex = startIndex;
											startLineX = 0;
											startIndex = i;
											startWordX = actualX;
										
										} else {
											// Word is not wrapped, gather all quads between startIndex and i and decide alignment
											AlignLine(startLineIndex, i - startLineIndex, startLineX, actualX);
											// New line. Back to the left margin, down one line, this word belongs to
											// this line, next word will start fresh on a new line.
											actualX = 0;
											startX -= lineHeight;
											startIndex = i;
											startWordX = actualX;
										
											startLineIndex = i;
											startLineX = actualX;
										}
									}

									// Vertices
									if (text[i] < 2000) {
										_vertices[i*4  ] = new Vector3(actualX, startX, 0);
										_vertices[i*4+1] = new Vector3(actualX + size.x, startX, 0);
										_vertices[i*4+2] = new Vector3(actualX, startX - size.y, 0);
										_vertices[i*4+3] = new Vector3(actualX + size.x, startX - size.y, 0);
									} else {
										// Foreign glyphs are moved up 2 units to sit on the same
										// baseline as the main font.
										_vertices[i*4  ] = new Vector3(actualX, startX + 2, 0);
										_vertices[i*4+1] = new Vector3(actualX + size.x, startX + 2, 0);
										_vertices[i*4+2] = new Vector3(actualX, startX - size.y + 2, 0);
										_vertices[i*4+3] = new Vector3(actualX + size.x, startX - size.y + 2, 0);
									}
									// Colors
									_colors[i*4  ] = letterColor;
									_colors[i*4+1] = letterColor;
									_colors[i*4+2] = letterColor;
									_colors[i*4+3] = letterColor;
									// UVs
									_uvs[i*4  ] = new Vector2(uvRect.x, uvRect.yMax);
									_uvs[i*4+1] = new Vector2(uvRect.xMax, uvRect.yMax);
									_uvs[i*4+2] = new Vector2(uvRect.x, uvRect.y);
									_uvs[i*4+3] = new Vector2(uvRect.xMax, uvRect.y);
									// Faces
									_faces[foreignIndex].Add(i*4);
									_faces[foreignIndex].Add(i*4 + 1);
									_faces[foreignIndex].Add(i*4 + 2);
									_faces[foreignIndex].Add(i*4 + 1);
									_faces[foreignIndex].Add(i*4 + 3);
									_faces[foreignIndex].Add(i*4 + 2);
									
									float addSpacing = 0.0f;
									if (currentGlyph != null && nextGlyph != null) {
										addSpacing = font.GetGlyphSpacing(currentGlyph, nextGlyph, false);
									}
									if (text[i]<2000) {
										actualX += size.x + addSpacing;
									} else {
										// Foreign glyphs advance only 80% of their width, so
										// neighbouring quads overlap a little.
										actualX += size.x * 0.8f + addSpacing;
										if (!keepWordsTogether) {
											// Every foreign glyph starts a new break point, so
											// lines can wrap between any two of them.
											startIndex = i + 1; // I don't want to keep words together in non European languages.
											startWordX = actualX;
										}
									}                                          
								}
							}
						}
					}
				}
				AlignLine(startLineIndex, text.Length - startLineIndex, startLineX, actualX);
				// The block height includes the last line, since startX is the top of that line.
				AlignBlock(startX - lineHeight);
			}

			_mesh.Clear();
			if (_vertices != null) {
				_mesh.vertices = _vertices;
				_mesh.colors = _colors;
				_mesh.uv = _uvs;
				// subMeshCount is set only when there are several materials; a single material
				// uses the default submesh 0.
				if (materialsCount>1) {
					 _mesh.subMeshCount = materialsCount;
				}
				for( int i =0;i < materialsCount ; i++) {
					_mesh.SetTriangles(_faces[i].ToArray(), i);
				}
				_mesh.RecalculateBounds();
				_mesh.RecalculateNormals();
			}
			// ActualSize comes from the mesh bounds, so the zero quads at the origin count toward
			// it.
			_actualSize = new Vector2(_mesh.bounds.size.x, _mesh.bounds.size.y);
		}
	}

	private void MoveWordToNextLine(int startIndex, int wordLength, float wordStartX, float lineOffset) {
		int beginIndex = startIndex * 4;
		int endIndex = beginIndex + wordLength * 4;
		for (int i = beginIndex; i < endIndex; i++) {
			//adjust non new line characters to the left by wordStartX and down by lineOffset.
			//characters on a new line won't be aligned, the whole line is done after this method is called.
			_vertices[i] = new Vector3(Mathf.Max(0, _vertices[i].x - wordStartX), _vertices[i].y - lineOffset, _vertices[i].z);
		}
	}

	/// <summary>
	/// Right alignment moves the line left by its full width and center by half, so the transform
	/// origin is the right edge or the center.
	/// </summary>
	private void AlignLine(int startIndex, int lineLength, float lineStartX, float lineEndX) {
		if (alignment == Alignment.TopLeft || alignment == Alignment.MiddleLeft || alignment == Alignment.BottomLeft) {
			return;
		}

		int beginIndex = startIndex * 4;
		int endIndex = beginIndex + lineLength * 4;
		float width = lineEndX - lineStartX;
		float offset;

		if (alignment == Alignment.TopCenter || alignment == Alignment.MiddleCenter || alignment == Alignment.BottomCenter) {
			offset = width / 2.0f;
		} else {
			offset = width;
		}

		for (int i = beginIndex; i < endIndex; i++) {
			//align the line
			_vertices[i] = new Vector3(_vertices[i].x - offset, _vertices[i].y, _vertices[i].z);
		}
	}

	/// <summary>
	/// blockHeight is negative, so subtracting it moves the whole text up: by half for Middle,
	/// fully for Bottom.
	/// </summary>
	private void AlignBlock(float blockHeight) {
		if (alignment == Alignment.TopLeft || alignment == Alignment.TopCenter || alignment == Alignment.TopRight) {
			return;
		}

		float offset;
		if (alignment == Alignment.MiddleLeft || alignment == Alignment.MiddleCenter || alignment == Alignment.MiddleRight) {
			offset = blockHeight / 2.0f;
		} else {
			offset = blockHeight;
		}

		for (int i = 0; i < _vertices.Length; i++) {
			_vertices[i] = new Vector3(_vertices[i].x, _vertices[i].y - offset, _vertices[i].z);
		}
	}

	/// <summary>
	/// Any per-letter style colors are replaced by the single color until the next rebuild.
	/// </summary>
	private void UpdateColor() {
		if (_colors != null) {
			for (int i = 0; i < _colors.Length; i++) {
				_colors[i] = color;
			}
			_mesh.colors = _colors;
		} else {
			Redraw();
		}
	}

	private void UpdateAlpha() {
		if (_colors != null) {
			for (int i = 0; i < _colors.Length; i++) {
				_colors[i] = new Color(_colors[i].r, _colors[i].g, _colors[i].b, _alpha);
			}
			_mesh.colors = _colors;
		} else {
			Redraw();
		}
	}
}
