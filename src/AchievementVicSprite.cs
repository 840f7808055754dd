/*
 * Fades an achievement entry as it scrolls vertically away from the middle, and fills in its texts
 * and icon. Update turns the world y position into one alpha value, which it applies to both texts
 * and both sprites.
 */
using UnityEngine;

public class AchievementVicSprite : MonoBehaviour {
	
	public SpriteText title;
	public SpriteText description;
	public Sprite tick;
	public Sprite frame;
	
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		float posY = transform.position.y;
		if( posY > 200 ) {
			// Fades over 184 units past 200. For example, y = 292 gives 1 - 92/184 = 0.5, and y =
			// 384 gives 0.
			float alpha = 1 - (posY-200)/184;
			title.Alpha = alpha;
			description.Alpha = alpha;
			Color col = new Color(1,1,1,alpha);
			tick.SetColor( col );
			frame.SetColor( col );
		} else if( posY < -200 ) {
			float alpha = 1 + (posY+200)/184;
			title.Alpha = alpha;
			description.Alpha = alpha;
			Color col = new Color(1,1,1,alpha);
			tick.SetColor( col );
			frame.SetColor( col );			
		} else if( title.Alpha != 1 ) {
			title.Alpha = 1;
			description.Alpha = 1;
			tick.SetColor( Color.white );
			frame.SetColor( Color.white );
		}
				
	}
	
	public void SetProperties(string title, string description, Material icon) {
		this.title.Text = title;
		this.description.Text = description;
		tick.Setup( Achievement.iconSize.x, Achievement.iconSize.y, Achievement.lowerLeftCornerA*2, Achievement.iconSize*2, icon ); 
	}
	
}
