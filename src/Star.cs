using UnityEngine;

/// <summary>
/// A star to collect. Touching it with the lizard picks it up for the level's score.
/// </summary>
public class Star : MonoBehaviour
{
	/// <summary>
	/// Stars in the level: each one adds itself on Awake; the level loader sets it back to zero.
	/// </summary>
	public static int numStars = 0;
	
	public Transform Transform;
	
	private bool pickedUp = false;
	
	void Awake()
	{
		Transform = transform;
		numStars++;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (pickedUp || !IsLizard(other))
			return;
		
		pickedUp = true;
		Objective.StarPickedUp();
		Destroy(gameObject);
		AudioManager.Play(AudioManager.SFX.STAR_PICKUP);
	}
	
	/// <summary>
	/// The lizard's collider may sit on a child of the object that holds Swing.
	/// </summary>
	private static bool IsLizard(Collider other)
	{
		Transform t = other.transform;
		while (t != null)
		{
			if (t.GetComponent<Swing>())
				return true;
			t = t.parent;
		}
		return false;
	}
}
