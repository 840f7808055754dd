/// <summary>
/// The code point tables of the Korean and Japanese sheets. Entry c - unicodeOffset would hold
/// where character c sits on the foreign glyph sheets, -1 for none (TestKorean writes such
/// tables from the reference texts). No glyph sheets ship with this repository, so both tables
/// are empty: they start at their block (Hangul syllables U+AC00, CJK symbols U+3000) and
/// TextSheet.GetUnicodeOffset answers -1, no glyph, for every character.
/// </summary>
public partial class TextSheetLocalize
{
	public static int[] GetKoreanCharacterOffsets(ref int unicodeOffset)
	{
		unicodeOffset = 0xAC00;
		return new int[0];
	}

	public static int[] GetJapaneseCharacterOffsets(ref int unicodeOffset)
	{
		unicodeOffset = 0x3000;
		return new int[0];
	}
}
