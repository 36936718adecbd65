/*
 * Draws a wire sphere of radius 10 at the object's position as an editor gizmo.
 */
using UnityEngine;



public class DrawSphere : MonoBehaviour {

	void OnDrawGizmos ()
	{
		Gizmos.DrawWireSphere(transform.position,10);
	}
	
}
