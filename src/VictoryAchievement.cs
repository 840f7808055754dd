/*
 * An achievement tile that waits out its delay, slides in from the right and, on reaching its
 * offset, adds its worth to the player's gold. It then updates the gold and description texts,
 * reports completion to the controller and drops coins over several frames. Setup supplies the
 * controller, texts and target, so Update relies on it having run. Selecting a tile first asks the
 * controller to clear all selections, then shows this tile's overlay and description.
 */
using UnityEngine;

public class VictoryAchievement : MonoBehaviour
{
	
	private string description = "BONUS!";
	private int worth;
	private VictoryGoldText goldText;
	private VictoryDescriptionText descriptionText;
	private EndAdventureController controller;
	private Sprite sprite;
	private float offsetX;
	private bool moving = true;
	private int index = -1;
	
	public GameObject selectionOverlay;
	float delay;
	float xI;
	float x;
	
	protected Sound sound;
	public AudioClip soundSlideIn;
	public AudioClip soundCashIn1;
	public AudioClip soundCashIn2;
	int coinSoundEffectCount = 3;
	
	float coins;
	float coinDelay;
	float coinAngle;
	int coinsMade;
	bool countingWorth;
	bool completed;
	
	protected string achievementDescription = "AN ACHIEVEMENT";
	
	private MenuEffectsController effectsController;
	
	public void Setup(int index, string newName, string description, int worth, float offsetX, float delay, Texture tex, VictoryGoldText goldText, VictoryDescriptionText descriptionText, EndAdventureController controller, string achievementDescription)
	{
		this.index = index;
		name = newName;
		this.description = description;
		this.worth = worth;
		this.offsetX = offsetX;
		this.delay = delay;
		this.descriptionText = descriptionText;
		this.goldText = goldText;
		this.controller = controller;
		x = 830+offsetX;
		transform.localPosition = new Vector3(x, 0, 0);
		sprite = GetComponent<Sprite>();
		
		// The texture is swapped only when both a texture and a renderer exist, and sprite setup
		// is re-run with the new material.
		if(tex != null && renderer != null)
		{
			renderer.material.mainTexture = tex;
			sprite.Setup(sprite.width, sprite.height, sprite.lowerLeftPixel, sprite.pixelDimensions, renderer.material);
		}
		
		selectionOverlay.active = false;
		xI = -600;
		if(worth>0){
			// Coin count is floor(1 + worth^0.4/5), clamped to 1–11; for example, worth 100 gives
			// 1 + 6.31/5 = 2.26, so 2 coins.
			coins = Mathf.Floor(Mathf.Clamp(1+Mathf.Pow(worth, 0.4f)/5.0f, 1.0f, 11));
		}
		
		if (sound == null) {
			sound = FindObjectOfType(typeof(Sound)) as Sound;
		}
		
		this.achievementDescription = achievementDescription;
	}
	
	public void FingerEnd(){
		Select();
	}
	
	public void Select(){
		controller.UnselectAchievements();
		selectionOverlay.active = true;
		descriptionText.SetText("<gold>"+description+"<>\n"+achievementDescription+"");
	}
	
	public bool IsSelected(){
		return selectionOverlay.active;
	}
	
	public void UnSelect(){
		selectionOverlay.active = false;
	}
	
	void Awake() {
		effectsController = FindObjectOfType(typeof(MenuEffectsController)) as MenuEffectsController;
		sound = FindObjectOfType(typeof(Sound)) as Sound;
	}
	
	void Start () {
	}
	
	public void Complete()
	{
		// The completed flag means gold is added only once per tile.
		if (!completed) {
			completed = true;
			x = offsetX;
			transform.localPosition = new Vector3(x, 0, 0);
			moving = false;
			PlayerData.playerGold += worth;
			goldText.SetGold(PlayerData.playerGold);
			controller.MakeBonusAchievementsText(transform.position +Vector3.up*50, worth.ToString());
			
			descriptionText.SetText(description + "\n<gold>+"+worth +" "+Language.Get("GOLD")+"<>");
			
			coinAngle = Random.value*3;
			if (sound != null) {
				sound.PlaySoundEffect(Random.value>0.5f?soundCashIn1:soundCashIn2, 0.33f+Mathf.Clamp(coinsMade*0.01f, 0, 0.33f));
			}
			controller.SetAchievementComplete(index);
			if(worth>0){
				countingWorth = true;
			}
		}
	}
	
	void Update () {
		if(moving){
			// Frame time is capped at 0.0334 s, so a long frame cannot jump the slide or bunch the
			// coins.
			float dt = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
			if(delay>0)
			{
				if(delay>0.5f)
				{
					delay-= dt;
					if(delay<=0.5f)
					{
						// Crossing 0.5 s of remaining delay tells the controller this tile's
						// target offset. A delay that starts at or below 0.5 never triggers this.
						controller.SetTargetXOffset(offsetX);
					}
				}
				else{
					delay-= dt;
				}
				if(delay<=0)
				{
					if (sound != null) {
						sound.PlaySoundEffect(soundSlideIn, 0.3f);
					}
					// The tile restarts from a point tied to the parent's world x, with a leftward
					// speed of -400 plus half the gap to the target.
					x = -transform.parent.position.x + 480;
					xI = -400+(offsetX-x)*0.5f;
				}	
			}
			else
			{
				// Leftward speed grows by 1000 per second. Passing offsetX snaps the tile into
				// place through Complete.
				xI -= dt*1000;
				x += xI*dt;
				if(x<offsetX)
				{
					Complete();
				}
				else
				{
					transform.localPosition = new Vector3(x, 0, 0);
				}
			}
		}
		if (countingWorth) {
			float dt = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
			coinDelay -= dt;
			if(coinDelay<=0)
			{
				
				if(coinsMade<coins)
				{
					// The cash sound plays only on every third coin.
					coinSoundEffectCount--;
					if(coinSoundEffectCount<=0)
					{
						coinSoundEffectCount=3;	
						if(sound!=null)
						{
							sound.PlaySoundEffect(Random.value>0.5f?soundCashIn1:soundCashIn2, 0.33f+Mathf.Clamp(coinsMade*0.01f, 0, 0.33f));
						}
					}
					
					// Each coin's angle steps by 1/coins from a random base, which spreads the
					// coins over one unit of angle.
					effectsController.MakeCoinFall(transform.position +  Vector3.up*23 + Vector3.back*100f, coinAngle+1f*coinsMade/coins, 10, 7);
					coinsMade++;
					coinDelay = 0.033f;
				}else{
					countingWorth = false;
				}
			}
		}
	}
}
