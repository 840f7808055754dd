/*
 * Bobs an object from a fixed base point and fades its sprite in or out. Start caches the base
 * position and sprite colour. Each Update offsets the position by |sin| of a running counter times
 * the per-axis bounce amounts, then steps a one-second fade.
 */
using UnityEngine;
using System;

public class ArrowBounce : MonoBehaviour {

public float bounceRate = 3;
public float xBounce;
public float yBounce;
public float zBounce;
private float counter = 0;
private float x;
private float y;
private float z;

private bool fading = false;
private float fadeCounter = 0;

private float tempSin;

private Transform myTransform;
private Sprite sprite;
private Color spriteColor;

// Use this for initialization
void Start () {
myTransform = transform;
x = transform.position.x;
y = transform.position.y;
z = transform.position.z;

sprite = GetComponent<Sprite>();

spriteColor = sprite.color;
}

public void SetPosition(Vector3 pos)
{
	x = pos.x;
	y = pos.y;
	z = pos.z;
	
	transform.position = pos;
}

public void Disappear()
{
	fading = true;
}

public void DisappearImmediate()
{
	fading = true;
	fadeCounter = 0;
	gameObject.SetActiveRecursively(false);
}

public void Appear()
{
	fading = false;
	fadeCounter = 1;
	
	gameObject.SetActiveRecursively(true);
	
	// fadeCounter of 1 makes alpha rise from near zero to 1 over one second, and calling Update
	// here applies position and alpha at once.
	Update();
}

void Update () {


    counter += (Time.deltaTime*bounceRate);
    
    // With bounceRate 3, |sin| repeats every π/3 ≈ 1.05 s, so the object makes one round trip
    // about once a second.
    tempSin = Mathf.Abs((float)Math.Sin(counter));
    
    myTransform.position = new Vector3(x + (tempSin * xBounce ), y + (tempSin* yBounce), z + (tempSin * zBounce));

    if(fading)
    {
    	fadeCounter += Time.deltaTime;
    	float tempAlpha = 1-fadeCounter;
    	if(tempAlpha <= 0)
    	{
    		gameObject.active = false;
    	}
    	else
    	{
    		spriteColor.a = tempAlpha;
    		sprite.SetColor(spriteColor);
    	}
    }
    else
    {
    	if(fadeCounter > 0)
    	{
    		fadeCounter -= Time.deltaTime;

    		float tempAlpha = 1-fadeCounter;
    		if(tempAlpha >= 1)
    		{
    			tempAlpha = 1;
    		}
    		spriteColor.a = tempAlpha;
    		sprite.SetColor(spriteColor);
    	}
    }

}
}
