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
		if (pickedUp || !other.GetComponent<Swing>())
			return;
		
		pickedUp = true;
		Objective.StarPickedUp();
		Destroy(gameObject);
		AudioManager.Play(AudioManager.SFX.STAR_PICKUP);
	}
}
