/*
 * Gives this partial class an explicit public parameterless constructor with an empty body.
 */
using UnityEngine;

public partial class TextSheetLocalize
{
	public TextSheetLocalize()
	{
	}
}
