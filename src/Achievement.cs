/*
 * Holds one achievement's text, flags, rank, points and icon material, and tests its unlock
 * condition against the shared Scoring.achieved records. The constructor builds an enum-style key
 * from the raw name. It uses that key to find the index into Scoring.achieved and the icon
 * texture, and only then swaps name and description for localized strings. Check and GetProgress
 * read the record at that index, and CompareTo orders achievements by rank.
 */
using UnityEngine;
using System;


[System.Serializable]
/// <summary>
/// This class holds all the information for a specific achievement (description, icon, points..)
/// 
/// </summary>
public class Achievement : IComparable
{
	public static Vector2 lowerLeftCornerA = new Vector2(20f, 122f);
	public static Vector2 lowerLeftCornerNA = new Vector2(20f, 122f);
	public static Vector2 iconSize = new Vector2(88f, 116f);
	private static Shader spriteShader = Shader.Find("iPhone/Transparent/Vertex Color");
	public string name;
	public string enumName;
	public string description;
	public bool hidden;
	public bool perMap;
	public bool perGame;
	public bool overall;
	public int index;// This is used to index the arrays in Scoring.achieved[]
	public int rank;
	public Material icon;
	public int achievementPoints;

	public delegate bool Condition();

	private Condition checkCondition;

	public delegate float Progress();

	private Progress getProgress;

	/// <summary>
	/// Builds enumName from letters only, turning spaces into underscores and dropping other
	/// characters, so "Speed Demon" gives "Speed_Demon". Any digit replaces the whole key with a
	/// fixed name and stops the scan.
	/// </summary>
	public Achievement(string n, string d, bool h, bool pm, bool pg, bool o, Condition con, Progress g, int r, int points)
	{
		this.name = n;
		this.description = d;
		this.hidden = h;
		this.perMap = pm;
		this.perGame = pg;
		this.overall = o;
		this.index = 0;
		this.enumName = string.Empty;
		this.rank = r;
		this.achievementPoints = points;
		char currentLetter;
		foreach (char letter in name)
		{
			currentLetter = letter;
			if (char.IsLetter(letter))
				enumName += letter;
			else if (char.IsDigit(letter))
			{
				enumName = "FIFTEEN_MINUTES_OF_FAME";
				break;
			}
			else if (letter == ' ')
				enumName += "_";
		}

		// Localization runs after the key is built because it looks up the untranslated name, with
		// " D" appended for the description.
		description = d = Language.Get(name + " D");
		name = n = Language.Get(name);

		try
		{
			// If the key matches no AchievementNames member, the error is logged and index stays
			// 0.
			index = (int) Enum.Parse(typeof(AchievementNames), enumName);
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
			Debug.Log(enumName + " : " + index);
		}
		this.checkCondition = con;
		this.getProgress = g;
		this.icon = new Material(spriteShader);
		this.icon.color = new Color(0.5f, 0.5f, 0.5f);
		this.icon.mainTexture = AchievementIcons.GetAcheivementIcon(enumName);
	}
	
	/// <summary>
	/// Rebuilds the icon material exactly as the constructor does, so enumName must already be set.
	/// </summary>
	public void SetupMaterial() {
		this.icon = new Material(spriteShader);
		this.icon.color = new Color(0.5f, 0.5f, 0.5f);
		this.icon.mainTexture = AchievementIcons.GetAcheivementIcon(enumName);
	}


	/// <summary>
	/// Full description of the achievement
	/// </summary>
	public override string ToString()
	{
		if (hidden)
			return "HIDDEN ACHIEVEMENT! " + name + ": " + description;
		else
			return name + ": " + description;
	}

	/// <summary>
	/// Checks if the achievement isn't achieved and if it is satisfies the current condition and the vise-versa.
	/// </summary>
	public bool Check()
	{
		// Only one flag is consulted: perMap wins over perGame, otherwise the global record. The
		// condition delegate runs only while that record is still unachieved, so this returns true
		// just for a newly met condition.
		if (perMap)
		{
			if (!Scoring.achieved[index].hasAchievedInMap && checkCondition())
				return true;
		}
		else if (perGame)
		{
			if (!Scoring.achieved[index].hasAchievedInGame && checkCondition())
				return true;
		}
		else
		{
			if (!Scoring.achieved[index].hasAchievedGlobally && checkCondition())
				return true;
		}

		return false;
	}

	public float GetProgress()
	{
		// Returns 1 once achieved globally, otherwise the progress delegate's value, or -1 when
		// there is none.
		if (Scoring.achieved[index].hasAchievedGlobally)
			return 1;
		if (getProgress != null)
			return getProgress();

		return -1;
	}

	public int CompareTo(object obj)
	{
		Achievement A = (Achievement) obj;
		// Ascending by rank: rank 2 against rank 5 gives -3, so rank 2 sorts first. The cast
		// throws for non-Achievement objects.
		return this.rank - A.rank;
	}
}
