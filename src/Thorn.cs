using UnityEngine;

/// <summary>
/// A thorny plant. The lizard dies on touching it, and the level restarts.
/// </summary>
public class Thorn : MonoBehaviour
{
	public Transform Transform;
	
	void Awake()
	{
		Transform = transform;
	}
	
	void OnTriggerEnter(Collider other)
	{
		Swing swing = FindSwing(other);
		if (!swing || swing.GetState == Swing.State.DEAD)
			return;
		
		swing.Die();
		AudioManager.Play(AudioManager.SFX.DOORN_HIT);
	}
	
	/// <summary>
	/// The lizard's collider may sit on a child of the object that holds Swing.
	/// </summary>
	private static Swing FindSwing(Collider other)
	{
		Transform t = other.transform;
		while (t != null)
		{
			Swing swing = t.GetComponent<Swing>();
			if (swing)
				return swing;
			t = t.parent;
		}
		return null;
	}
}
