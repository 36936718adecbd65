/*
 * Base component whose virtual Pull takes an origin point and does nothing unless a subclass
 * overrides it.
 */
using UnityEngine;

public class Eatable : MonoBehaviour {
	
	public virtual void Pull(Vector3 origin) {}
}
