using UnityEngine;

/// <summary>
/// Angle, circle and random-point helpers. Being global, this class hides System.Math in every
/// file, so it also carries the System.Math members that src calls on it (PI, Sin of a double).
/// Angles are radians. GetAngle(x, y) is the usual atan2 angle of (x, y), turning from +x toward
/// +y. Point2OnCircle takes a heading that turns from +y toward +x, as the Y euler angle turns
/// from +z toward +x, so Point2OnCircle(GetAngle(-dx, dz) - PI/2, r) points along (dx, dz): that
/// is the GetAngle(-dx, dz)/PI*180 - 90 idiom, which gives the Y euler angle facing (dx, dz).
/// </summary>
public static class Math
{
	public const double PI = System.Math.PI;
	public const double pi = System.Math.PI;

	// A power of two, so a table index wraps around a full turn with a mask.
	private const int SINE_TABLE_SIZE = 4096;
	// One entry more than a turn, so interpolation can read index + 1 without wrapping.
	private static float[] sineTable;

	/// <summary>
	/// Builds the sine table once; later calls return at once. Sin builds it on first use if no
	/// caller has done so yet.
	/// </summary>
	public static void SetupLookupTables()
	{
		if (sineTable != null)
			return;
		float[] table = new float[SINE_TABLE_SIZE + 1];
		for (int i = 0; i <= SINE_TABLE_SIZE; i++)
			table[i] = (float)System.Math.Sin(i * 2.0 * System.Math.PI / SINE_TABLE_SIZE);
		sineTable = table;
	}

	public static float Sin(float angle)
	{
		return Sin((double)angle);
	}

	/// <summary>
	/// Table sine with linear interpolation between entries; the error stays below 1e-6.
	/// </summary>
	public static float Sin(double angle)
	{
		if (sineTable == null)
			SetupLookupTables();
		double position = angle * (SINE_TABLE_SIZE / (2.0 * System.Math.PI));
		double whole = System.Math.Floor(position);
		int index = (int)((long)whole & (SINE_TABLE_SIZE - 1));
		float fraction = (float)(position - whole);
		return sineTable[index] + (sineTable[index + 1] - sineTable[index]) * fraction;
	}

	/// <summary>
	/// Angle of (x, y) in radians, from -PI to PI. A zero vector gives 0 whatever the signs of its
	/// zeros (Minion.cs passes one).
	/// </summary>
	public static float GetAngle(float x, float y)
	{
		if (x == 0 && y == 0)
			return 0;
		return (float)System.Math.Atan2(y, x);
	}

	/// <summary>
	/// The point at the given heading and distance from the origin: (radius * sin, radius * cos).
	/// Heading 0 is +y, heading PI/2 is +x. A negative radius gives the opposite point.
	/// </summary>
	public static Vector2 Point2OnCircle(float angle, float radius)
	{
		return new Vector2(Sin(angle) * radius, Sin(angle + PI / 2) * radius);
	}

	/// <summary>
	/// A random point spread evenly through the unit ball.
	/// </summary>
	public static Vector3 GetRandomPointInsideSphere()
	{
		return Random.onUnitSphere * Mathf.Pow(Random.value, 1f / 3f);
	}

	/// <summary>
	/// A random point on the unit sphere, i.e. a random direction of length 1.
	/// </summary>
	public static Vector3 GetRandomPointOnSphere()
	{
		return Random.onUnitSphere;
	}
}
