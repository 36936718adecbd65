/*
 * Hides child renderers (or shows them when disable is set) just after start, then inverts that on
 * the first trigger entry that ignoreOnce does not skip.
 */
using UnityEngine;

public class EnableOnTrigger : MonoBehaviour {

	bool done;
	
	public bool ignoreOnce;
	
	public bool disable;
	
	Renderer[] rends;
	
	FadeSprite fs;
	
	void Start () {
		// Until Hide runs 0.1 s later, rends is null and triggers are ignored.
		Invoke("Hide", 0.1f);
		BoxCollider box = GetComponent<BoxCollider>();
		// Scaling by 1/x scale: scale 2 halves both size and center.
		box.size *= 1 / transform.localScale.x;
		box.center *= 1 / transform.localScale.x;
		
		if( disable )
		{
			fs = GetComponent<FadeSprite>();
			if( fs )
				fs.enabled = false;
		}
	}
	
	void Hide()
	{
		rends = GetComponentsInChildren<Renderer>();
		foreach( Renderer r in rends )
		{
			r.enabled = !disable;
		}
	}
	
	void OnTriggerEnter( Collider other )
	{
		if( done 
		 || rends == null )
			return;
		
		if( ignoreOnce )
		{
			ignoreOnce = false;
			return;
		}
		
		done = true;
		
		foreach( Renderer r in rends )
		{
			r.enabled = disable;
		}
		
		if( disable && fs )
			fs.enabled = true;
	}
}
