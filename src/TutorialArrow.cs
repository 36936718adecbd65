using UnityEngine;

/// <summary>
/// A hint arrow that bobs to and fro along its up direction, distance units either way, at speed
/// radians per second.
/// </summary>
public class TutorialArrow : MonoBehaviour
{
	public float distance = 20f;
	public float speed = 5f;
	
	private Vector3 basePosition;
	private Vector3 direction;
	private float elapsed;
	
	/// <summary>
	/// Read in Start, after the level loader has placed and turned the arrow.
	/// </summary>
	void Start()
	{
		basePosition = transform.position;
		direction = transform.up;
	}
	
	void Update()
	{
		if (OptionsMenuInGame.Paused)
			return;
		
		elapsed += Time.deltaTime;
		transform.position = basePosition + direction * (Mathf.Sin(elapsed * speed) * distance);
	}
}
