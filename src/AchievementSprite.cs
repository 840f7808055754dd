using UnityEngine;

/// <summary>
/// One row of the achievements list (LeaderboardController): title, description and icon, as
/// AchievementVicSprite shows them, plus whether the achievement is won and how far along it is.
/// </summary>
public class AchievementSprite : MonoBehaviour {
	
	public SpriteText title;
	public SpriteText description;
	// Shows "NN%" while the achievement is not won; may be left unset.
	public SpriteText progress;
	public Sprite tick;
	
	public void SetProperties(string title, string description, Material icon) {
		this.title.Text = title;
		this.description.Text = description;
		tick.Setup( Achievement.iconSize.x, Achievement.iconSize.y, Achievement.lowerLeftCornerA*2, Achievement.iconSize*2, icon ); 
	}
	
	/// <summary>
	/// A won achievement shows its icon in full colour; one not won yet shows it greyed, from the
	/// not-achieved corner, with its progress (a fraction, -1 when it has none) as a percentage.
	/// </summary>
	public void SetStatus(bool achievedGlobally, float progress) {
		if( achievedGlobally ) {
			tick.SetLowerLeftPixel( Achievement.lowerLeftCornerA*2 );
			tick.SetColor( Color.white );
		} else {
			tick.SetLowerLeftPixel( Achievement.lowerLeftCornerNA*2 );
			tick.SetColor( Color.grey );
		}
		if( this.progress != null ) {
			if( achievedGlobally || progress < 0 )
				this.progress.Text = string.Empty;
			else
				this.progress.Text = Mathf.FloorToInt( Mathf.Clamp( progress, 0, 1 ) * 100 ) + "%";
		}
	}
	
}
