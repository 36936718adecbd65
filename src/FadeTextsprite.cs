/*
 * Same countdown-then-fade as FadeSprite but on a TextSprite, with Reset restoring the delay,
 * opaque white and updating.
 */
using UnityEngine;

public class FadeTextsprite : MonoBehaviour {
	
	TextSprite ts;
	public float time = 5f;
	public float fadeSpeed = 1f;
	
	Color c = Color.white;
	
	float START_TIME = 0;
	
	void Start()
	{
		// Each instance keeps its own starting delay for Reset.
		START_TIME = time;
		ts = GetComponent<TextSprite>();
	}
	
	void Update()
	{
		time -= Time.deltaTime;
		if( time <= 0 )
		{
			c.a -= Time.deltaTime * fadeSpeed; 
			ts.SetColor( c );

			if( c.a <= 0 )
			{
				enabled = false;
			}
		}
	}
	
	public void Reset()
	{
		// Before Start runs, START_TIME is 0, so a fade would begin at once.
		time = START_TIME;
		c = Color.white;
		enabled = true;
	}
}
