/*
 * Turns a negative x scale into a 180° y rotation, then moves the scale into the sprite's size and
 * resets the scale to one.
 */
using UnityEngine;

public class FixBushes : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{
		Sprite s = GetComponent<Sprite>();
		if( transform.localScale.x < 0 )
		{
			transform.Rotate( 0, 180, 0 );
			Vector3 localScale = transform.localScale;
			localScale.x *= -1;
			transform.localScale = localScale;
		}
		s.SetSize( transform.localScale.x * s.width, transform.localScale.y * s.height );
		transform.localScale = Vector3.one;
	}
}
