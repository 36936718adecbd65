using UnityEngine;

/// <summary>
/// The bug, the goal of a level. Its collider is tagged "Bug" so the lizard's tongue and sight rays
/// recognise it; eating it ends the level.
/// </summary>
public class BugSpawn : Eatable
{
	/// <summary>
	/// Units a second the bug moves towards the mouth while caught.
	/// </summary>
	public const float PULL_SPEED = 750f;
	
	/// <summary>
	/// Moves the bug straight towards origin by PULL_SPEED per second, without passing it.
	/// </summary>
	public override void Pull(Vector3 origin)
	{
		transform.position = Vector3.MoveTowards(transform.position, origin, PULL_SPEED * Time.deltaTime);
	}
}
