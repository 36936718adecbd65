/*
 * After time seconds, lowers the Sprite's alpha by fadeSpeed per second, then disables itself once
 * it is fully transparent.
 */
using UnityEngine;

public class FadeSprite : MonoBehaviour {
	
	Sprite ts;
	public float time = 5f;
	public float fadeSpeed = 1f;
	
	Color c = Color.white;
	
	void Start()
	{
		ts = GetComponent<Sprite>();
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
}
