/*
 * A results-screen row that waits out a delay, rises from below into place, then adds its worth to
 * gold or skills and counts its shown number toward it while dropping coins. A row marked as total
 * banks nothing and takes the controller's total gold earned as its worth. DecreaseState links a
 * row to a total row, which it lowers through AlterWorth as its own count rises.
 */
using UnityEngine;

public class VictoryStat : MonoBehaviour
{
	public SpriteText titleText;
	public SpriteText worthText;
	
	private string description = "BONUS!";
	private int worthInt;
	private bool countingWorth;
	private int worth;
	private VictoryGoldText goldText;
	private VictoryGoldText skillsText;
	private VictoryDescriptionText descriptionText;
	private EndAdventureController controller;
	private Sprite sprite;
	
	private float offsetY;
	
	private bool moving = true;
	private int index = -1;
	
	[HideInInspector]
	public bool isTotal = false;
	
	private float countingSpeed = 0.0334f;
	private float countingSpeedM = 4f;
	private float countingCounter = 0.0334f;
	
	float coins;
	float coinDelay;
	int coinSoundEffectCount;
	float coinAngle;
	int coinsMade;
	bool showingGold = true;
	
	public AudioClip soundCashIn1;
	public AudioClip soundCashIn2;
	public AudioClip soundAppear;
	bool isSkillsStat;
	
	bool decreaseOtherStat;
	VictoryStat otherStat;
	
	float delay;
	float yI;
	float y;
	
	bool hidden;
	Renderer[] renderers;
	
	protected Sound sound;
	private MenuEffectsController effectsController;
	
	bool completed;
	
	private float cutoffY;
	private float cutonY;
	
	public void Setup(int index, string newName, string description, int worth, float offsetY, float delay, VictoryGoldText goldText, VictoryGoldText skillsText, VictoryDescriptionText descriptionText, EndAdventureController controller)
	{
		this.index = index;
		name = newName;
		this.description = description;
		this.worth = worth;
		this.offsetY = offsetY;
		this.delay = delay;
		this.descriptionText = descriptionText;
		this.goldText = goldText;
		this.skillsText = skillsText;
		this.controller = controller;
		y = -300+offsetY;
		transform.localPosition = new Vector3(0, y, 0);
		sprite = GetComponent<Sprite>();
		
		titleText.Text = description;
		worthText.Text= "0";
	
		yI = 600;
		// A delay already at or below 0.5 s never crosses that threshold in Update, so the
		// controller gets this row's target offset here.
		if(delay<=0.5f)
		{
			controller.SetTargetYOffsetByIndex(index);
		}
		gameObject.SetActiveRecursively(true);
		if (sound == null) {
			sound = FindObjectOfType(typeof(Sound)) as Sound;
		}
		
		if(Platform.usesGamepad)
		{
			// Gamepad platforms stretch the entrance delay by 2.5; for example, 0.4 s becomes 1 s.
			this.delay*=2.5f;
		}
	}
	
	public void ShowCoins(bool show)
	{
		showingGold = show;
	}
	
	public void IsSkillStat(bool isIt)
	{
		// Skill rows blend toward their worth with a factor of 0.3 × 0.0334 per step instead of 4
		// × 0.0334. They also enter 0.33 s later and sit 6 units lower.
		isSkillsStat = isIt;
		countingSpeed = 0.0334f;
		countingSpeedM = 0.3f;
		
		
		delay+=0.33f;
		offsetY-=6;
		y-=6;
	}
	
	public void DecreaseState(VictoryStat otherStat)
	{
		this.otherStat = otherStat;
		decreaseOtherStat = true;
		
		// Linking adds half a second of delay and turns the other row into a total. That gives it
		// a gold title and makes its Complete bank nothing.
		delay+=0.5f;
		otherStat.IsTotal(true);
	}
	
	public void IsTotal(bool isIt)
	{
		isTotal = isIt;
		if(isTotal){
			titleText.Text = "<gold>"+description+"<>";
		}
	}
	public void FingerEnd(){
		Select();
	}
	
	public void Select(){
		controller.UnselectAchievements();
		descriptionText.SetText(description + "\n<gold>+"+worth +" GOLD<>");
	}
	
	public void UnSelect(){
	}
	
	void Start () {
		switch(Platform.currentPlatform)
		{
		case PlatformType.iPhone:
		case PlatformType.XperiaPlay:
		case PlatformType.AndroidPhone:
		case PlatformType.OUYA:	
			// Handheld platforms use lower cut heights. Renderers hide above cutoffY and return
			// only below cutonY, 10 units lower, so a row near one line does not flicker.
			cutoffY = -55;
			cutonY = -65;
			break;
		default:
			cutoffY = -5;
			cutonY = -15;
			break;
		}
	}
	
	void Awake() {
		PlayerData.Synchronize();
		titleText.Reset();
		titleText.Setup();
		worthText.Reset();
		worthText.Setup();
		renderers = GetComponentsInChildren<Renderer>();
		gameObject.SetActiveRecursively(false);
		effectsController = FindObjectOfType(typeof(MenuEffectsController)) as MenuEffectsController;
		sound = FindObjectOfType(typeof(Sound)) as Sound;
	}
	
	public void Complete()
	{
		if (!completed) {
			completed = true;
			// The row snaps to its target and stops moving; the completed flag banks worth once.
			y = offsetY;
			transform.localPosition = new Vector3(0, y, 0);
			moving = false;
			if(!isTotal){
				
				if(!isSkillsStat){
					PlayerData.playerGold +=worth;
				}else{
					PlayerData.playerSkills += worth;
				}
				if(goldText!= null){
					if(!isSkillsStat){
						goldText.SetGold(PlayerData.playerGold);
					}else{
						
						skillsText.SetGold(PlayerData.playerSkills);
					}
				}
				else{
					Debug.LogError("Text "+index+"  "+description+" goldText null");
				}
			}else{
				if(!isSkillsStat){
					// Total rows take the controller's total gold as their worth.
					worth = controller.GetTotalGoldEarned();
				}else{
				}
			}
			if(controller != null){
				controller.SetStatComplete(index);
			}
			countingWorth = true;
			
			if(worth>0 && showingGold){
				// Coin count is 1 + sqrt(worth)/5, clamped to 1–8, so worth 100 gives 3. Rows that
				// are hiding gold or have no worth make none.
				coins = Mathf.Clamp(1+Mathf.Sqrt(worth)/5.0f, 1.0f, 8);
			}else{
				coins = 0.0f;
			}
		}
	}
	
	public void AlterWorth(int amount)
	{
		worth+=amount;
		countingWorth = true;
	}
	
	void Update () {
		if(moving){
			float dt = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
			
			if(delay>0)
			{
				if(delay>0.5f)
				{
					delay-= dt;
					if(delay<=0.5f)
					{
						controller.SetTargetYOffsetByIndex(index);
					}
				}
				else{
					delay-= dt;
				}
				if(delay<=0)
				{
			
					gameObject.SetActiveRecursively(true);
					if (sound != null) {
						sound.PlaySoundEffect(soundAppear, 0.33f);
					}

					// The row restarts 380 below the parent's world origin, moving up at speed
					// 300.
					y = -transform.parent.position.y-380;
					yI = 300;
				}	
			}
			else
			{
				yI += dt*1000;
				y += yI*dt;
				if(y>offsetY)
				{
					Complete();
				}
				else
				{
					transform.localPosition = new Vector3(0, y, 0);
				}
			}
		}
		if (countingWorth) { 
			
			
			float dt = Mathf.Clamp(Time.deltaTime, 0, 0.0334f);
			if(showingGold){
				coinDelay -= dt;
				// Total rows never drop coins. Others drop coins every 0.045 s while counting, two
				// per tick when worth exceeds 200.
				if(worth>0 && !isTotal && coinDelay<=0)
				{
					
					coinSoundEffectCount--;
					if(coinSoundEffectCount<=0)
					{
						coinSoundEffectCount=3;	
						if(sound!=null)
						{
							sound.PlaySoundEffect(Random.value>0.5f?soundCashIn1:soundCashIn2, 0.33f+Mathf.Clamp(coinsMade*0.01f, 0, 0.33f));
						}
					}
					
					// worthSpace grows slowly with worth and pushes the coins further left of the
					// number; for example, worth 1000 gives ceil(1000^0.1) = 2.
					int worthSpace = (int)Mathf.Ceil(Mathf.Pow(worth, 0.1f));
					
					effectsController.MakeCoinFall(worthText.transform.position - Vector3.right*(20+(worthSpace)*15) + Vector3.back*100f, coinAngle+1f*coinsMade/coins, 9.0f, 50);
					coinsMade++;
				
					if(worth>200){
						effectsController.MakeCoinFall(worthText.transform.position - Vector3.right*(20+(worthSpace)*15) + Vector3.back*100f, coinAngle+1f*coinsMade/coins, 9.0f, 50);
						coinsMade++;
					}
						
					coinDelay = 0.045f;
				}
			}
			int oldWorthInt = worthInt;
			countingCounter+= dt;
			// A counting step happens every 0.0334 s, and leftover time carries over to the next
			// step.
			if(countingCounter>countingSpeed)
			{
				countingCounter -= countingSpeed;
				if(worthInt<worth){
					
					// Each step moves the shown value a fraction countingSpeedM × countingSpeed
					// toward worth, rounded up so it always advances. From 0 toward 100 with 4 ×
					// 0.0334 = 0.1336, the first step gives ceil(13.36) = 14.
					worthInt = (int)Mathf.Ceil(worthInt*(1-countingSpeedM*countingSpeed)+worth*countingSpeedM*countingSpeed);
					if(worthInt >= worth)
					{
						countingWorth = false;
						worthInt = worth;
					}
					
				}else if(worthInt>worth)
				{
					worthInt = (int)Mathf.Floor(worthInt*(1-countingSpeedM*countingSpeed)+worth*countingSpeedM*countingSpeed);
					if(worthInt <= worth)
					{
						countingWorth = false;
						worthInt = worth;
					}
				}else{
					countingWorth = false;
					worthInt = worth;
				}
				// A skill row that is not linked to another stat shows its final value after one
				// step.
				if ( (!decreaseOtherStat)&&isSkillsStat){
					countingWorth = false;
					worthInt = worth;	
				}
				worthText.Text = worthInt.ToString();
				// Only the change in the shown value is passed on, so the linked total drops as
				// this row counts up.
				if(decreaseOtherStat && otherStat != null && oldWorthInt != worthInt){
					otherStat.AlterWorth(oldWorthInt-worthInt);
				}
			}
		}
		if(!hidden){
			
			if( transform.position.y > cutoffY){
				for(int i =0; i< renderers.Length; i++){
					renderers[i].enabled = false;
				}
				hidden = true;
			}
		}else{
			if( transform.position.y < cutonY){	
				for(int i =0; i< renderers.Length; i++){
					renderers[i].enabled = true;
				}	
				hidden = false;
			}
		}
	}
}
