using UnityEngine;

/// <summary>
/// Moss on one side of a wall, floor or ceiling, as a trigger. Its up direction points away from
/// the surface it grows on. While the lizard touches it, it keeps Swing's counter for that side
/// raised (Swing lowers every counter each physics step) and lists itself with AddMoss, so the
/// lizard may stick to and walk along that side.
/// </summary>
public class Moss : MonoBehaviour
{
	/// <summary>
	/// Physics steps one contact keeps the side counter above zero.
	/// </summary>
	private const int CONTACT_STEPS = 2;
	private const float FALL_GRAVITY = 735.75f;
	private const float FALL_TIME = 1.5f;
	private const float PUSH_OFF_SPEED = 100f;
	private const float SPIN_SPEED = 180f;
	
	public Transform Transform;
	
	private bool fallingApart = false;
	private Vector3 fallVelocity;
	
	void Awake()
	{
		Transform = transform;
	}
	
	/// <summary>
	/// The side the moss covers as Swing names it: its up direction snapped to the nearest axis, so
	/// moss turned 90 degrees on the left face of a wall gives Vector3.left.
	/// </summary>
	public Vector3 UpDirection
	{
		get
		{
			Vector3 up = Transform.up;
			if (Mathf.Abs(up.x) > Mathf.Abs(up.y))
				return up.x > 0 ? Vector3.right : Vector3.left;
			return up.y >= 0 ? Vector3.up : Vector3.down;
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		Touch(other);
	}
	
	void OnTriggerStay(Collider other)
	{
		Touch(other);
	}
	
	void OnTriggerExit(Collider other)
	{
		// Moss that falls apart is being cleared from Swing's lists by Swing itself.
		if (fallingApart)
			return;
		
		Swing swing = other.GetComponent<Swing>();
		if (swing)
			swing.RemoveMoss(UpDirection, this);
	}
	
	/// <summary>
	/// Only the side counter is raised. Swing's general inMoss counter is its grace period after
	/// leaving a surface: while it is above zero no side counts as mossy.
	/// </summary>
	private void Touch(Collider other)
	{
		if (fallingApart)
			return;
		
		Swing swing = other.GetComponent<Swing>();
		if (!swing)
			return;
		
		Vector3 side = UpDirection;
		if (side == Vector3.up)
			swing.inMossUp = Mathf.Max(swing.inMossUp, CONTACT_STEPS);
		else if (side == Vector3.down)
			swing.inMossDown = Mathf.Max(swing.inMossDown, CONTACT_STEPS);
		else if (side == Vector3.left)
			swing.inMossLeft = Mathf.Max(swing.inMossLeft, CONTACT_STEPS);
		else
			swing.inMossRight = Mathf.Max(swing.inMossRight, CONTACT_STEPS);
		
		swing.AddMoss(side, this);
	}
	
	/// <summary>
	/// Lets go of the wall: the moss stops counting as contact, drops off with a push away from the
	/// surface, and is destroyed after a moment.
	/// </summary>
	public void FallApart()
	{
		if (fallingApart)
			return;
		
		fallingApart = true;
		fallVelocity = UpDirection * PUSH_OFF_SPEED;
		if (collider)
			collider.enabled = false;
		Destroy(gameObject, FALL_TIME);
	}
	
	void Update()
	{
		if (!fallingApart || OptionsMenuInGame.Paused)
			return;
		
		fallVelocity.y -= FALL_GRAVITY * Time.deltaTime;
		Transform.position = Transform.position + fallVelocity * Time.deltaTime;
		Transform.Rotate(0f, 0f, SPIN_SPEED * Time.deltaTime);
	}
}
