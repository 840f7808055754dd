/*
 * Animates a gold counter toward a target value instead of jumping. SetStartGold sets both values,
 * while SetGold sets only the target. Update closes the gap each frame and plays falling-coin
 * effects while the amount drops.
 */
using UnityEngine;

public class VictoryGoldText : MonoBehaviour
{
	protected SpriteText spriteText;
	protected int goldAmount;
	protected int goldAmountTo;
	protected bool counting;
	protected int diff;
	protected MenuEffectsController effectsController;
	protected float coinDelay;
	protected float coinAngle;
	protected float coinAngleI= 0.33f;
	
	// Use this for initialization
	void Start ()
	{
		spriteText = GetComponent<SpriteText>();
		
		if(spriteText == null)
		{
			Debug.LogError("No Sprite Text found ");
			enabled = false;
		}
		
		effectsController = FindObjectOfType(typeof(MenuEffectsController)) as MenuEffectsController;
	}
	
	public void SetStartGold(int gold)
	{
		goldAmount = gold;
		goldAmountTo = goldAmount;
		
		counting = true;
	}
	
	public void SetGold(int gold)
	{
		goldAmountTo = gold;
		
		counting = true;
		
		// The coin spin step becomes a random 0.3 to 0.6, with a random sign.
		coinAngleI = (Random.value * 0.3f + 0.3f) * (Random.Range(0, 2)*2 - 1);
	}
	
	protected virtual void RunLossEffects()
	{
		coinDelay -= Time.deltaTime;
		if(coinDelay < 0)
		{
			coinDelay = 45 / 1000f;
			
			// Coin size grows very slowly with the amount: 1000 gold gives ceil(1.995) = 2.
			int magnitude = (int)Mathf.Ceil(Mathf.Pow(goldAmount, 0.1f));
			effectsController.MakeCoinFall(transform.position - Vector3.right * (20 + magnitude * 15) + Vector3.back * 23 + Vector3.up * 10, coinAngle, 9, 20 + magnitude);
			
			coinAngle += coinAngleI;
			coinAngleI *= 1.013f;
		}
	}
	
	protected virtual void LoseGold()
	{
		goldAmount -= (int)Mathf.Ceil(Mathf.Abs(diff) * Time.deltaTime);
	}
	
	void Update ()
	{
		if(counting)
		{
			if(goldAmount != goldAmountTo)
			{	
				diff = goldAmountTo - goldAmount;

				if(diff > 0)
				{
					// Each frame moves by the ceiling of the remaining gap times deltaTime, so the
					// count slows near the target yet always steps by at least 1; for example, a
					// gap of 100 at 0.016 s moves 2.
					goldAmount += (int)Mathf.Ceil(diff * Time.deltaTime);
				}
				else
				{
					LoseGold();
					RunLossEffects();
				}
			}
			else
			{
				counting = false;
			}
			
			spriteText.Text = goldAmount.ToString();
		}
	}	
}
