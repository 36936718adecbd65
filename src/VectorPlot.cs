/*
 * Editor gizmos for two vectors: v1's unit direction in green, unit v1 minus unit v2 in blue, and
 * a white line when they point within 90 degrees.
 */
using UnityEngine;

public class VectorPlot : MonoBehaviour 
{
		
	public Vector3 v1;
	public Vector3 v2; 
	
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	
	void OnDrawGizmos()
	{		
		Gizmos.color = Color.green;
		
		Gizmos.DrawLine(Vector3.zero,v1.normalized);
		
		Gizmos.color = Color.blue;
		
		Gizmos.DrawLine(v1.normalized,v1.normalized - v2.normalized);

		
		Gizmos.color = Color.white;
		
		if (Vector3.Dot(v1.normalized,v2.normalized) > 0)
		{
			// Removes v2's component from v1: v1=(1,0,0), v2=(1,1,0) give dot≈0.707 and
			// newV=(0.5,-0.5,0), perpendicular to v2.
			Vector3 newV = v1.normalized - v2.normalized * Vector3.Dot(v1.normalized,v2.normalized);

			
			Gizmos.DrawLine(Vector3.zero,newV);
		}
	}
	
}
