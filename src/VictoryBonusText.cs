/*
 * Floating text that Restart shows at a given position and colour. It then drifts up 20 units per
 * second, fades its alpha over the last second of its 1.2 s life and deactivates.
 */
using UnityEngine;

public class VictoryBonusText : MonoBehaviour
{
	SpriteText spriteText;
	Color color;
	float counter;
	
	void Awake()
	{
		spriteText = GetComponent<SpriteText>();
		spriteText.Reset();
	}
	
	
	public void Restart(Vector3 position, string text, Color color)
	{
		spriteText.Text = text;
		transform.position = position;
		spriteText.Color = color;
		this.color = color;
		counter = 1.2f;
		gameObject.active = true;
	}
	
	void Update () 
	{
		float dt = Time.deltaTime;
		counter-= dt;
		if(counter>0)
		{
			if(counter<1)
			{
				color.a = counter;
				spriteText.Color = color;
			}
			transform.Translate(0, 20*dt, 0, Space.World);
		}
		else
		{
			gameObject.active = false;
		}
	}
	
	
}
