/*
 * Scans a reference text file of Korean or Japanese characters and builds generated source lines
 * that map each character code to its position in the collected text. Each setup method reads a
 * file under Application.dataPath and keeps only the characters that pass its filter. It then
 * finds the lowest and highest codes, fills an offset array with -1 and then with positions, and
 * writes the lines to a second file. Start runs only the Japanese pass, and Awake first switches
 * the language to Korean. RemoveOtherCharacters strips digits, '|', lowercase a to f and spaces,
 * then writes the result out.
 */
using UnityEngine;
using System.IO;

public class TestKorean : MonoBehaviour {

	/// <summary>
	/// Must be assigned before Awake runs, because Awake calls SetupLanguage on it.
	/// </summary>
	public TextSheet textSheet;

	// Use this for initialization
	void Awake () {
		// This runs in Awake, so the language is switched before any Start callback in the scene
		// runs.
		Language.SwitchLanguage( LanguageCode.KO );
		textSheet.SetupLanguage( LanguageCode.KO, false );
	}
	
	void Start () 
	{
		Debug.Log( " \n" );
		Debug.Log( " \n" );
		Debug.Log( " \n" );
		SetupJapaneseFiles();
		Debug.Log( " \n" );
	}

	void Update () 
	{

	}


	protected void SetupKoreanFiles()
	{
		string SourceText = string.Empty;
		if ( File.Exists( Application.dataPath + "/Reference_KoreanText.docx.txt" ) )
		{
			string KoreanText = File.ReadAllText( Application.dataPath + "/Reference_KoreanText.docx.txt" );
			string ExactText = string.Empty;

			int LowestCharacter = 90000;
			// The start values are inverted so the first kept character becomes both the lowest
			// and the highest. The file must contain at least one character above 20000, or the
			// array size below becomes invalid.
			int HighestCharacter = 20000;
			for ( int index = 0; index < KoreanText.Length; ++index )
			{
				// Only codes above 20000 are kept, so ASCII text, line breaks and spaces are
				// dropped.
				if ( KoreanText[ index ] > 20000 )
				{
					ExactText += KoreanText[ index ];
					if ( KoreanText[ index ] < LowestCharacter )
					{
						LowestCharacter = ( int ) KoreanText[ index ];
					}
					if ( KoreanText[ index ] > HighestCharacter )
					{
						HighestCharacter = ( int ) KoreanText[ index ];
					}
				}
			}
			Debug.Log( " " + ExactText );
			Debug.Log( " \n" );

			// The length is the code span plus two. For example, codes 100 to 105 give 7 slots:
			// indexes 0 to 5 for the codes and one spare slot that stays -1.
			int[] OffsetArray = new int[ ( HighestCharacter - LowestCharacter ) + 2 ];
			for ( int index = 0; index < OffsetArray.Length; ++index )
			{
				OffsetArray[ index ] = -1;
			}
			Debug.Log( ExactText.Length + "   lowest index " + LowestCharacter + " \n  offsetArray . Length " + OffsetArray.Length );

			// The generated text is a list of assignment statements, one per array slot, and slots
			// for codes that never appear stay -1.
			SourceText += "unicodeOffset = " + LowestCharacter + "; // ** unicodeOffset is the start of the Korean characters in unicode... the unicode number less the offset should give you the index of the offsetArray \n";
			for ( int i = 0; i < ExactText.Length; ++i )
			{
				if ( ExactText[ i ] > 20000  )
				{
					// Stores each character's position under its code minus the lowest code, and a
					// repeated character keeps its last position. For example, with lowest 100,
					// code 103 at position 4 sets OffsetArray[3] = 4.
					OffsetArray[ ( int ) ExactText[ i ] - LowestCharacter ] = i;
				}
			}
			SourceText += " offsetArray = new int[" + OffsetArray.Length + "]; // ** offsetArray is the array of the unicode characters and where they correspond on the sprite sheet (it is an int[]) \n";
			for ( int index = 0; index < OffsetArray.Length; ++index )
			{
				SourceText += "offsetArray[" + index + "] = " + OffsetArray [ index ] + ";\n";
			}



		} else {
			Debug.Log( " File Does Not Exist " + ( Application.dataPath + "/Reference_KoreanText.docx.txt" ) );
		}


		// Output is written only when the target file already exists; otherwise a log line is all
		// that happens. If the input file is missing, an existing output file is overwritten with
		// empty text.
		if ( File.Exists( Application.dataPath + "/testTextKorean.txt" ) )
		{
			File.WriteAllText( Application.dataPath + "/testTextKorean.txt", SourceText );
		} else {
			Debug.Log( " File Does Not Exist " + ( Application.dataPath + "/testTextKorean.txt" ) );
		}

		
		Debug.Log( " \n" );
	}



	protected void RemoveAt( ref string text, int i )
	{
		// Rebuilds the string without the character at i, so i must lie between 0 and Length-1.
		text = text.Substring( 0, i ) + text.Substring( i + 1, text.Length - i - 1 );
	}

	/// <summary>
	/// Strips the characters in place through ref, then creates or overwrites
	/// New_Reference_JapaneseText.txt with the result.
	/// </summary>
	protected void RemoveOtherCharacters( ref string text )
	{
		Debug.Log( "Original Text Length " + text.Length );
		for ( int i = 0; i < text.Length; ++i )
		{
			if ( i < 0 )
			{
				break;
			}
			if ( text[ i ] == "0"[ 0 ] )
			{
				RemoveAt( ref text, i );
				// Stepping back one makes the loop's ++i revisit index i, which now holds the
				// character shifted left by the removal.
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "1"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "2"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "3"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "4"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "5"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "6"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "7"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "8"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "9"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "|"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "a"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "b"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "c"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "d"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "e"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == "f"[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
			else if ( text[ i ] == " "[ 0 ] )
			{
				RemoveAt( ref text, i );
				i = i - 1;
				continue;
			}
		}

		Debug.Log( "New Text Length " + text.Length );
		
		File.WriteAllText( Application.dataPath + "/New_Reference_JapaneseText.txt", text );
		
		
	}




	/// <summary>
	/// Works like SetupKoreanFiles, but it keeps every character above '\n' except space, so ASCII
	/// letters and punctuation are included.
	/// </summary>
	protected void SetupJapaneseFiles()
	{
		
		string SourceText = string.Empty;
		if ( File.Exists( Application.dataPath + "/Reference_JapaneseText.txt" ) )
		{
			string JapaneseText = File.ReadAllText( Application.dataPath + "/Reference_JapaneseText.txt" );
			string ExactText = string.Empty;
			
			int LowestCharacter = 90000;
			// Starts at 10, the code of '\n', which is below any kept character. Like the Korean
			// pass, this needs at least one kept character for the array size to be valid.
			int HighestCharacter = 10;
			for ( int index = 0; index < JapaneseText.Length; ++index )
			{
				if ( JapaneseText[ index ] > '\n' && JapaneseText[ index ] != ' '  )
				{
					ExactText += JapaneseText[ index ];
					if ( JapaneseText[ index ] < LowestCharacter )
					{
						LowestCharacter = ( int ) JapaneseText[ index ];
					}
					if ( JapaneseText[ index ] > HighestCharacter )
					{
						HighestCharacter = ( int ) JapaneseText[ index ];
					}
				}
			}
			Debug.Log( " " + ExactText );
			Debug.Log( " \n" );
			
			int[] OffsetArray = new int[ ( HighestCharacter - LowestCharacter ) + 2 ];
			for ( int index = 0; index < OffsetArray.Length; ++index )
			{
				OffsetArray[ index ] = -1;
			}
			Debug.Log( ExactText.Length + "   lowest index " + LowestCharacter + "    highest index " + HighestCharacter + " \n  offsetArray . Length " + OffsetArray.Length );
			
			SourceText += "unicodeOffset = " + LowestCharacter + "; // ** unicodeOffset is the start of the Korean characters in unicode... the unicode number less the offset should give you the index of the offsetArray \n";
			for ( int i = 0; i < ExactText.Length; ++i )
			{
				if ( ExactText[ i ] > '\n' && ExactText[ i ] != ' '  )
				{
					// Positions count only the kept characters, not their places in the raw file.
					OffsetArray[ ( int ) ExactText[ i ] - LowestCharacter ] = i;
				}
			}
			SourceText += " offsetArray = new int[" + OffsetArray.Length + "]; // ** offsetArray is the array of the unicode characters and where they correspond on the sprite sheet (it is an int[]) \n";
			for ( int index = 0; index < OffsetArray.Length; ++index )
			{
				SourceText += "offsetArray[" + index + "] = " + OffsetArray [ index ] + ";\n";
			}

			string TestText = " Last Characters ";
			// Logs the last six raw characters with their codes, then the last six kept ones. Both
			// texts need at least six characters, or the start index is negative.
			for ( int index = ( JapaneseText.Length - 6 ); index < JapaneseText.Length; ++index )
			{
				TestText = TestText + JapaneseText[ index ] + " " + ( int ) JapaneseText[ index ];
			}
			TestText = TestText + " Last Text Characters ";
			for ( int index = ( ExactText.Length - 6 ); index < ExactText.Length; ++index )
			{
				TestText = TestText + ExactText[ index ] + " " + ( int ) ExactText[ index ];
			}
			Debug.Log( TestText );
			
			
		} else {
			Debug.Log( " File Does Not Exist " + ( Application.dataPath + "/Reference_JapaneseText.txt" ) );
		}
		
		
		// Same rule as the Korean pass: output is written only to an output file that already
		// exists.
		if ( File.Exists( Application.dataPath + "/testTextJapanese.txt" ) )
		{
			File.WriteAllText( Application.dataPath + "/testTextJapanese.txt", SourceText );
		} else {
			Debug.Log( " File Does Not Exist " + ( Application.dataPath + "/testTextJapanese.txt" ) );
		}
		
		
		Debug.Log( " \n" );
	}

}
