/*
 * Holds a sprite text sheet's fonts and styles and finds them by name. It also sets up
 * language-wide static state: font materials loaded from Resources and a table that maps code
 * points to font cells. SetupLanguage runs once unless forced; it registers the sheet, and for
 * Korean or Japanese it fills the offset table before laying out foreign cells in the named fonts.
 * GetMaterials loads materials on demand and returns one, five or fifteen of them.
 * GetUnicodeOffset reads the table filled by the last Korean or Japanese setup.
 */
using UnityEngine;

/// <summary>
/// The font materials and the character lookup are static, so every sheet shares whichever language
/// was set up last.
/// </summary>
public class TextSheet : MonoBehaviour{
	public Vector2 sheetSize;
	public TextFont[] fonts;
	public TextStyle[] styles;
	
	/// <summary>
	/// Written only by SetupLanguage; the materials keep their own code in the static
	/// materialsCode.
	/// </summary>
	protected LanguageCode languageCode = LanguageCode.EN;
		
	/// <summary>
	/// First code point covered by offsetArray, filled by reference together with the table.
	/// </summary>
	protected static int unicodeOffset;
	protected static int[] offsetArray = null;
	/// <summary>
	/// Static, so after any sheet has run SetupLanguage, later calls on any sheet skip unless
	/// forced.
	/// </summary>
	protected static bool setupLanguage;
	
	public static Material[] fontMaterials;
	protected static bool setupMaterials;
	protected static LanguageCode materialsCode;
	
	public Material[] GetMaterials(LanguageCode code){
		// The materials are loaded for the code asked, and loaded again when a later call asks
		// for a different code.
		if(!setupMaterials || materialsCode != code)
			SetupFontMaterials(code);
		
		// Each call returns a new array, but its entries are the shared static materials. The
		// lengths match the arrays SetupFontMaterials builds for that code, and index 0 is always
		// the base sprite material.
		if(code == LanguageCode.EN){
			return new Material[]{fontMaterials[0]};
		}else
		if(code == LanguageCode.KO){
			Material[] mats = new Material[]{fontMaterials[0], fontMaterials[1], fontMaterials[2], fontMaterials[3], fontMaterials[4]};
			return mats;
		}else
		if(code == LanguageCode.JA){
			Material[] mats = new Material[]{fontMaterials[0], fontMaterials[1], fontMaterials[2],fontMaterials[3], fontMaterials[4], fontMaterials[5],fontMaterials[6], fontMaterials[7], fontMaterials[8],fontMaterials[9], fontMaterials[10], fontMaterials[11],fontMaterials[12], fontMaterials[13], fontMaterials[14]};
			return mats;
		}else
			return new Material[]{fontMaterials[0]};
	}
	
	public void SetupLanguage (LanguageCode code, bool force){
		// For codes other than Korean and Japanese this only registers the sheet and records the
		// code, leaving the offset table and font cells unchanged.
		if(!setupLanguage || force){
			SingletonLoader.RegisterTextSheet(this);
			setupLanguage = true;
			languageCode = code;
			if(code == LanguageCode.KO){
				SetupLanguageKorean();
			}else
			if(code == LanguageCode.JA){
				SetupLanguageJapanese();
			}
		}
	}
	
	/// <summary>
	/// Replaces the static array outright. Resources.Load with an as-cast leaves a slot null when
	/// the asset is missing or is not a Material.
	/// </summary>
	public void SetupFontMaterials (LanguageCode code){
		setupMaterials = true;
		materialsCode = code;
		
		if(code == LanguageCode.KO){
			fontMaterials = new Material[5];
			fontMaterials[0] = Resources.Load("Localization/SpriteMaterial") as Material;
			fontMaterials[1] = Resources.Load("Localization/SpriteMaterial KO 1") as Material;
			fontMaterials[2] = Resources.Load("Localization/SpriteMaterial KO 2") as Material;
			fontMaterials[3] = Resources.Load("Localization/SpriteMaterial KO 3") as Material;
			fontMaterials[4] = Resources.Load("Localization/SpriteMaterial KO 4") as Material;
		}else
		if(code == LanguageCode.JA){
			fontMaterials = new Material[15];
			fontMaterials[0] = Resources.Load("Localization/SpriteMaterial") as Material;
			
			// Slots 1 to 7 take the Gold sheets and 8 to 14 the plain sheets, matching the order
			// GetMaterials returns.
			fontMaterials[1] = Resources.Load("Localization/SpriteMaterial JA Gold 1") as Material;
			fontMaterials[2] = Resources.Load("Localization/SpriteMaterial JA Gold 2") as Material;
			fontMaterials[3] = Resources.Load("Localization/SpriteMaterial JA Gold 3") as Material;
			fontMaterials[4] = Resources.Load("Localization/SpriteMaterial JA Gold 4") as Material;
			fontMaterials[5] = Resources.Load("Localization/SpriteMaterial JA Gold 5") as Material;
			fontMaterials[6] = Resources.Load("Localization/SpriteMaterial JA Gold 6") as Material;
			fontMaterials[7] = Resources.Load("Localization/SpriteMaterial JA Gold 7") as Material;
			
			fontMaterials[8] = Resources.Load("Localization/SpriteMaterial JA 1") as Material;
			fontMaterials[9] = Resources.Load("Localization/SpriteMaterial JA 2") as Material;
			fontMaterials[10] = Resources.Load("Localization/SpriteMaterial JA 3") as Material;
			fontMaterials[11] = Resources.Load("Localization/SpriteMaterial JA 4") as Material;
			fontMaterials[12] = Resources.Load("Localization/SpriteMaterial JA 5") as Material;
			fontMaterials[13] = Resources.Load("Localization/SpriteMaterial JA 6") as Material;
			fontMaterials[14] = Resources.Load("Localization/SpriteMaterial JA 7") as Material;
		}else{
			fontMaterials = new Material[1];
			fontMaterials[0] = Resources.Load("Localization/SpriteMaterial") as Material;
		}
	}
	
	/// <summary>
	/// Linear search that returns the first font with that name, or null when the array is unset or
	/// has no match; GetStyle works the same way.
	/// </summary>
	public TextFont GetFont (string fontName){
		TextFont font = null;
		if(fonts != null){
			for(int i=0; i < fonts.Length; i++){
				if(fonts[i].name == fontName){
					font = fonts[i];
					break;
				}
			}
		}
		return font;
	}
	
	public TextStyle GetStyle (string styleName){
		TextStyle style = null;
		if(styles != null){
			for(int i=0; i < styles.Length; i++){
				if(styles[i].name == styleName){
					style = styles[i];
					break;
				}
			}
		}
		return style;
	}
	
	/// <summary>
	/// The table must be filled before the fonts lay out their cells. gold_large, gold_small and
	/// white_small are used without a null check, so they must exist, while the silver fonts are
	/// optional.
	/// </summary>
	protected void SetupLanguageKorean(){
		SetupLanguageKoreanUnicodeOffsets();
		
		TextFont font = GetFont("gold_large");
		font.SetupForeignCells(24.5f, 35f, 1, this);
		
		font = GetFont("gold_small");
		font.SetupForeignCells(24.5f, 35f, 1, this);
		
		font = GetFont("white_small");
		font.SetupForeignCells(24.5f, 30f, 3, this);
		
		font = GetFont("silver_large");
		if(font != null)
			font.SetupForeignCells(24.5f, 35f, 1, this);
		
		font = GetFont("silver_small");
		if(font != null)
			font.SetupForeignCells(24.5f, 35f, 1, this);
	}
	
		/// <summary>
		/// Japanese uses the longer SetupForeignCells overload with two extra size values; the
		/// other steps follow the Korean setup.
		/// </summary>
		protected void SetupLanguageJapanese(){
		SetupLanguageJapaneseUnicodeOffsets();
		
		TextFont font = GetFont("gold_large");
		font.SetupForeignCells(27.08f, 35f, 8f, 7f, 1, this);
		
		font = GetFont("gold_small");
		font.SetupForeignCells(27.08f, 35f, 8f, 7f, 1, this);
	
		
		font = GetFont("white_small");
		font.SetupForeignCells(27.08f, 35f, 8f, 7f, 8, this);
		
		font = GetFont("silver_large");
		if(font != null)
			font.SetupForeignCells(27.08f, 35f, 8f, 7f, 8, this);
		
		font = GetFont("silver_small");
		if(font != null)
			font.SetupForeignCells(27.08f, 35f, 8f, 7f, 8, this);
	}
	
	/// <summary>
	/// Maps a code point to a cell by subtracting unicodeOffset. For example, with unicodeOffset
	/// 100, code point 103 reads offsetArray[3]. It returns -1 when the code point falls outside
	/// the table or the entry is negative. offsetArray starts null, so a Korean or Japanese setup
	/// must run first.
	/// </summary>
	public static int GetUnicodeOffset(int unicode){
		int index = unicode-unicodeOffset;
		if(index >= 0 && index < offsetArray.Length && offsetArray[index] >= 0){
			return offsetArray[index];
		}else
			return -1;
	}
	protected void SetupLanguageKoreanUnicodeOffsets(){
		// The call fills unicodeOffset by reference along with the returned table.
		offsetArray = TextSheetLocalize.GetKoreanCharacterOffsets(ref unicodeOffset);
	}
	
	protected void SetupLanguageJapaneseUnicodeOffsets(){
		offsetArray = TextSheetLocalize.GetJapaneseCharacterOffsets(ref unicodeOffset);
	}
}
