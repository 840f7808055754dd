/*
 * Draws a textured line between two map points with a LineRenderer on a new child object. SetPath
 * must be called first. A completed path is drawn at full length immediately and the component
 * disables itself. Otherwise, Update waits one second and then extends the line from start to end
 * over 0.66 seconds before disabling itself.
 */
using UnityEngine;

public class MacroMapPath : MonoBehaviour
{
	protected Vector3 start;
	protected Vector3 end;
	protected Vector3 diff;
	protected float distance;
	protected float counter;
	protected LineRenderer line;
	
	protected float delay = 1f;
	
	protected Vector3 current;
	
	public void SetPath(Material lineMaterial, Vector3 startPath, Vector3 endPath, bool completed)
	{
		start = startPath;
		end = endPath;
		diff = end - start;
		// Everything is drawn 2 units further along z than the given points.
		transform.position = startPath + Vector3.forward * 2F;
		
		// LINE stuff
		GameObject lineGO = new GameObject("Line");
		lineGO.transform.parent = transform;
		lineGO.transform.position = start;
		line = lineGO.AddComponent<LineRenderer>();
		line.material = lineMaterial;
		
		line.SetWidth(128F, 128F);
		line.SetColors(Color.white, Color.white);
		
		line.SetVertexCount(2);
		if(completed)
		{
			line.SetPosition(0, start + Vector3.forward * 2F);
			line.SetPosition(1, end + Vector3.forward * 2F);
			
			// The texture repeats once per 80 units of length so it keeps its proportions; for
			// example, a 240-unit path tiles it 3 times.
			line.material.SetTextureScale("_MainTex", new Vector2((start - end).magnitude / 80F, 1F));
			
			enabled = false;
		}
		else
		{
			current = start;
			line.SetPosition(0, start + Vector3.forward * 2F);
			// The line starts at 0.1% of the full length and is grown by Update.
			line.SetPosition(1, start + Vector3.forward * 2F + diff * 0.001F);
		}
	}
	
	// Use this for initialization
	void Start ()
	{		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(delay <= 0F)
		{
			// Frame time is capped at 0.0334 s so a stalled frame cannot skip most of the
			// animation.
			counter += Mathf.Clamp(Time.deltaTime, 0F, 0.0334F);
			if(counter >= 0.66F)
			{
				counter = 0.66F;
			}
			
			// m runs from 0 to 1; for example, counter 0.33 draws half the path.
			float m = counter / 0.66F;
			
			current = start + diff * m;
			line.SetPosition(0, start + Vector3.forward * 2F);
			line.SetPosition(1, current + Vector3.forward * 2F);
			
			line.material.SetTextureScale("_MainTex", new Vector2((start - current).magnitude / 80F, 1F));
			

			if(counter >= 0.66F)
			{
				enabled = false;
			}
		}
		else
			delay -= Mathf.Clamp(Time.deltaTime, 0F, 0.0334F);
	}
}
