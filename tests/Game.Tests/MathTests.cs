using UnityEngine;
using Xunit;

/// <summary>
/// Math's angle and circle helpers (src/Math.cs) as the game uses them: the facing idiom
/// GetAngle(-dx, dz)/PI*180 - 90 (Minion.cs:231, GreaterEnemy.cs:522, ...) and the moves along a
/// heading through Point2OnCircle (MinionBomb.cs:95-96, MinionGolem.cs:125, ...).
/// </summary>
public class MathTests : GameTest
{
	// The facing idiom is Unity's yaw toward (dx, dz), and Point2OnCircle of that yaw turned back
	// into radians moves along (dx, dz): MinionBomb.AnimateAttack leaps at its target this way.
	[Theory]
	[InlineData(-2f, -5f)]
	public void FacingIdiomIsTheYawTowardTheOffsetAndPoint2OnCircleMovesAlongIt(float dx, float dz)
	{
		float yaw = Math.GetAngle(-dx, dz) / Mathf.PI * 180 - 90;
		Vector2 step = Math.Point2OnCircle(yaw / 180 * Mathf.PI, 8);

		double unityYaw = System.Math.Atan2(dx, dz) * 180 / System.Math.PI;
		Assert.Equal(0.0, ((yaw - unityYaw) % 360 + 540) % 360 - 180, 3);
		float length = Mathf.Sqrt(dx * dx + dz * dz);
		Assert.Equal(8 * dx / length, step.x, 4);
		Assert.Equal(8 * dz / length, step.y, 4);
	}

	// An enemy turns to face the hero: a boss gremlin, once activated, starts its speech facing the
	// hero (MinionGremlinBoss.Start -> Minion.StartSpeech, Minion.cs:218-234).
	[Fact]
	public void BossGremlinFacesTheHeroWhenItsSpeechStarts()
	{
		Hero hero = new GameObject("Hero").AddComponent<Hero>();
		hero.x = 10;
		hero.z = 20;
		GameObject gremlin = new GameObject("GremlinBoss");
		gremlin.transform.position = new Vector3(13, 0, 16);
		gremlin.AddComponent<MinionGremlinBoss>();

		gremlin.SetActiveRecursively(true);
		EngineHost.Step();

		Vector3 facing = gremlin.transform.forward;
		Assert.Equal(-0.6f, facing.x, 3);
		Assert.Equal(0.8f, facing.z, 3);
	}

	// A zero offset (Minion.PopOut faces along a velocity it has just zeroed, Minion.cs:491) gives
	// one finite angle whatever the signs of its zeros, so the facing does not flip by 180.
	[Fact]
	public void ZeroVectorGivesOneFiniteAngleWhateverTheSignsOfItsZeros()
	{
		float angle = Math.GetAngle(0f, 0f);

		Assert.False(float.IsNaN(angle));
		Assert.Equal(angle, Math.GetAngle(-0f, 0f));
		Assert.Equal(angle, Math.GetAngle(0f, -0f));
		Assert.Equal(angle, Math.GetAngle(-0f, -0f));
	}

	// Sin from the lookup table, in the float form (Shrine.cs:156, MinionBomb.cs:82) and the double
	// form (CharacterCameraController.cs:405, Point2OnCircle's cosine), follows the real sine over
	// negative angles and the long-running timers the callers feed it.
	[Theory]
	[InlineData(-100.3)]
	public void TableSineFollowsTheRealSine(double angle)
	{
		Assert.Equal(System.Math.Sin((float)angle), Math.Sin((float)angle), 5);
		Assert.Equal(System.Math.Sin(angle), Math.Sin(angle), 5);
		Assert.Equal(System.Math.Cos(angle), Math.Sin(angle + Math.PI / 2), 5);
	}
}
