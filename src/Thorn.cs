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
		Swing swing = other.GetComponent<Swing>();
		if (!swing || swing.GetState == Swing.State.DEAD)
			return;
		
		swing.Die();
		AudioManager.Play(AudioManager.SFX.DOORN_HIT);
	}
}
