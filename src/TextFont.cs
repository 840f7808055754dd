/*
 * Describes a bitmap font and turns characters into quad sizes and texture coordinates. Latin
 * glyphs come from a grid on one sheet and are looked up by character. Other scripts use fixed
 * cells on 1024-pixel sheets, addressed by an index from TextSheet after SetupForeignCells has
 * sized the cells. GetGlyphSpacing kerns neighbouring glyphs from their edge depths. The TextSheet
 * reference is static, so setting up foreign cells on any one font enables foreign lookups for
 * every font.
 */
using System;
using UnityEngine;

#region TextFont
[Serializable]
public class TextFont
{
	public string name;
	public int gridLeft;
	public int gridTop;
	public int cellWidth;
	public int cellHeight;
	public int maxDepth;
	public int baselineOffset;
	public int maxHeight;
	public float spaceWidth;
	public float characterSpacing;
	public float lineSpacing;
	public float foreignCellWidth;
	public float foreignCellHeight;
	
	public int foreignCellCollumns;
	public int foreignCellRows;
	
	/// <summary>
	/// Hidden in the Inspector; set by SetupForeignCells and used as the first sheet for foreign
	/// glyphs.
	/// </summary>
	[HideInInspector]
	public int foreignSheetStart;
	
	public float foreignCellXOffset;
	public float foreignCellYOffset;
	
	public Glyph[] glyphs;

	private static TextSheet textSheet;
	
	/// <summary>
	/// Linear search on each glyph's first character; no match gives null, while codes of 30000 and
	/// above get a fresh empty Glyph instead.
	/// </summary>
	public Glyph GetGlyph(char character)
	{
		Glyph result = null;
		if (character < 30000)
		{
			for (int i = 0; i < this.glyphs.Length; i++)
			{
				if (this.glyphs[i].character[0] == character)
				{
					result = this.glyphs[i];
					break;
				}
			}
		}
		else
		{
			return new Glyph();
		}
		return result;
	}
	
	private Rect CalculateGlyphUVs(Glyph glyph, Vector2 textSheetSize) {
		// Pixel positions count down from the sheet's top, and the cell's lower edge is one row
		// below its top. The glyph is centred in its cell: cellWidth 32, column 2, width 20 and
		// gridLeft 0 give x = 64 + 6 = 70.
		Vector2 textureLowerLeft = new Vector2(gridLeft + (cellWidth * glyph.column), gridTop + (cellHeight * (glyph.row + 1)));
		Vector2 glyphLowerLeft = new Vector2(textureLowerLeft.x + (cellWidth - glyph.width) / 2f, textureLowerLeft.y - baselineOffset + maxDepth);
		Vector2 glyphDimensions = new Vector2(glyph.width, maxDepth + maxHeight);
		
		float u = (glyphLowerLeft.x)/(textSheetSize.x-1);
		// The vertical coordinate is flipped into UV space, where v grows upward.
		float v = 1 - (glyphLowerLeft.y)/(textSheetSize.y-1);
		
		float w =  glyphDimensions.x / textSheetSize.x;
		float h = glyphDimensions.y / textSheetSize.y;
		
		return new Rect(u, v, w, h);
	}
	
	private Rect CalculateForeignGlyphUVs(int index, ref int sheet) {
		// Cells fill a sheet row by row, and rows beyond one sheet spill onto later sheets. With
		// 32 columns and 32 rows, index 1100 gives row 34 and column 12, then sheet + 1 and row 2.
		int row = index / this.foreignCellCollumns;
		int collumn = index - row * this.foreignCellCollumns;
		
		if (row >= foreignCellRows) {
			sheet += row / foreignCellRows;
			
			row = row % foreignCellRows;
		}
		
		Vector2 textureLowerLeft = new Vector2(this.foreignCellWidth * collumn + 1 + this.foreignCellXOffset, 1024 - 3 - ((row * this.foreignCellHeight) + foreignCellHeight) - this.foreignCellYOffset);

		Vector2 glyphLowerLeft = textureLowerLeft;
		Vector2 glyphDimensions = new Vector2(this.foreignCellWidth, this.foreignCellHeight);
		
		float u = (glyphLowerLeft.x)/1024.0f;
		float v = (glyphLowerLeft.y)/1024.0f;
		
		float w =  glyphDimensions.x / 1024.0f;
		float h = glyphDimensions.y / 1024.0f;

		return new Rect(u, v, w, h);
	}

	/// <summary>
	/// The quad is the glyph's width by maxDepth + maxHeight, as in CalculateGlyphUVs, and serif is
	/// the maxDepth it reaches below the baseline. A null glyph (no such character) gets an empty
	/// quad that draws nothing.
	/// </summary>
	public void GetGlyphDetails(Glyph glyph, Vector2 textSheetSize, out Vector2 size, out Rect uv, out float serif)
	{
		serif = maxDepth;
		size = (glyph != null) ? new Vector2(glyph.width, maxDepth + maxHeight) : Vector2.zero;
		uv = (glyph != null) ? CalculateGlyphUVs(glyph, textSheetSize) : new Rect(0, 0, 0, 0);
	}
	
	/// <summary>
	/// A foreign glyph fills a whole cell and has no serif. Its sheet counts on from
	/// foreignSheetStart. A code missing from the language table, or any code before a language has
	/// set up the foreign cells (textSheet is still null), gets an empty quad on sheet 0.
	/// </summary>
	public void GetForeignGlyphDetails(char character, Vector2 textSheetSize, out Vector2 size, out Rect uv, out float serif, ref int sheet)
	{
		int index = (textSheet != null) ? TextSheet.GetUnicodeOffset(character) : -1;
		serif = 0f;
		sheet = (index >= 0) ? foreignSheetStart : 0;
		size = (index >= 0) ? new Vector2(foreignCellWidth, foreignCellHeight) : Vector2.zero;
		uv = (index >= 0) ? CalculateForeignGlyphUVs(index, ref sheet) : new Rect(0, 0, 0, 0);
	}

	public float GetGlyphSpacing(Glyph first, Glyph second, bool rightToLeft)
	{
		if (first != null && second != null)
		{
			float glyphSpacingT;
			float glyphSpacingM;
			float glyphSpacingB;
			if (!rightToLeft)
			{
				glyphSpacingT = first.rightEdgeDepth.top + second.leftEdgeDepth.top;
				glyphSpacingM = first.rightEdgeDepth.middle + second.leftEdgeDepth.middle;
				glyphSpacingB = first.rightEdgeDepth.bottom + second.leftEdgeDepth.bottom;
			}
			else
			{
				glyphSpacingT = first.leftEdgeDepth.top + second.rightEdgeDepth.top;
				glyphSpacingM = first.leftEdgeDepth.middle + second.rightEdgeDepth.middle;
				glyphSpacingB = first.leftEdgeDepth.bottom + second.rightEdgeDepth.bottom;
			}
			// Kerning comes from the narrowest gap: facing depths are summed at top, middle and
			// bottom, the smallest is negated, and characterSpacing is added. Sums of 4, 2 and 6
			// give -2 + characterSpacing. Right-to-left swaps which edges face each other.
			return -1 * Mathf.Min(new float[] {glyphSpacingT, glyphSpacingM, glyphSpacingB}) + this.characterSpacing;
		}
		return this.characterSpacing;
	}
	
	public void SetupForeignCells(float cellWidth, float cellHeight, int foreignSheet, TextSheet tSheet) {
		foreignCellWidth = cellWidth;
		foreignCellHeight = cellHeight;
		
		// Counts truncate: a 30-pixel cell gives 34 columns, as 1024 / 30 is about 34.1.
		foreignCellCollumns = (int)(1024 / cellWidth);
		foreignCellRows = (int)(1024 / cellHeight);
		
		foreignSheetStart = foreignSheet;
		
		textSheet = tSheet;
		
		// This overload zeroes lineSpacing; the other sets it to 3 only for Japanese and otherwise
		// leaves it as it was.
		this.lineSpacing = 0;
	}
	
	public void SetupForeignCells(float cellWidth, float cellHeight, float xOffset, float yOffset, int foreignSheet, TextSheet tSheet) {
		foreignCellXOffset = xOffset;
		foreignCellYOffset = yOffset;
		foreignCellWidth = cellWidth;
		foreignCellHeight = cellHeight;
		
		foreignCellCollumns = (int)(1024 / cellWidth);
		foreignCellRows = (int)(1024 / cellHeight);
		
		foreignSheetStart = foreignSheet;
		
		textSheet = tSheet;
		
		if (Language.CurrentLanguage() == LanguageCode.JA) {
			this.lineSpacing = 3;
		}
	}
}
#endregion

#region Glyph
[Serializable]
public class Glyph
{
	public string character;
	public int row;
	public int column;
	public int width;
	/// <summary>
	/// Edge depths start as empty instances, so GetGlyphSpacing can read them without null checks.
	/// </summary>
	public GlyphEdgeDepth leftEdgeDepth = new GlyphEdgeDepth();
	public GlyphEdgeDepth rightEdgeDepth = new GlyphEdgeDepth();
}
#endregion

#region TextStyle
[Serializable]
public class TextStyle
{
	public string name;
	public Color color;
}
#endregion

#region GlyphEdgeDepth
[Serializable]
public class GlyphEdgeDepth
{
	public float top;
	
	public float middle;
	
	public float bottom;
}
#endregion
