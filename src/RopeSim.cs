using UnityEngine;

/// <summary>
/// The tongue as a rope: while enabled it holds the body on a circle around anchor. Each physics
/// step the body is put back on the circle and the part of its velocity along the rope is taken
/// away, so gravity only turns into swing speed. The circle lies in the x-y plane; z is left alone.
/// </summary>
public class RopeSim : MonoBehaviour
{
	/// <summary>
	/// Units a second ShrinkTo takes off the rope.
	/// </summary>
	public const float SHRINK_SPEED = 200f;
	
	/// <summary>
	/// Swing speed a lotus adds each second, up to MAX_ACCELERATED_SPEED.
	/// </summary>
	public const float SWING_ACCELERATION = 500f;
	public const float MAX_ACCELERATED_SPEED = 1000f;
	
	/// <summary>
	/// Below this speed along the circle the turning sense is kept as it was.
	/// </summary>
	private const float MIN_TURN_SPEED = 1f;
	
	public Vector3 anchor;
	public bool accelerateSwing = false;
	
	/// <summary>
	/// The sense the body turns about the anchor: 1 counter-clockwise, -1 clockwise.
	/// </summary>
	public float _rotateDirection = 1f;
	
	private bool attached = false;
	private float ropeLength;
	private float shrinkTarget;
	private Transform mTransform;
	private Rigidbody body;
	
	void Awake()
	{
		mTransform = transform;
		body = rigidbody;
	}
	
	/// <summary>
	/// Ties the rope to anchor with the body's present distance as its length.
	/// </summary>
	public void Enable(Vector3 anchor)
	{
		this.anchor = anchor;
		Vector3 offset = mTransform.position - anchor;
		offset.z = 0f;
		ropeLength = offset.magnitude;
		shrinkTarget = ropeLength;
		attached = true;
		
		if (ropeLength > 0f)
			UpdateRotateDirection(offset / ropeLength, body.velocity);
	}
	
	public void Disable()
	{
		attached = false;
	}
	
	/// <summary>
	/// Shortens the rope towards length over time; a longer length leaves it as it is.
	/// </summary>
	public void ShrinkTo(float length)
	{
		shrinkTarget = length;
	}
	
	void FixedUpdate()
	{
		if (!attached || OptionsMenuInGame.Paused)
			return;
		
		if (ropeLength > shrinkTarget)
			ropeLength = Mathf.Max(shrinkTarget, ropeLength - SHRINK_SPEED * Time.deltaTime);
		
		Vector3 position = mTransform.position;
		Vector3 offset = position - anchor;
		offset.z = 0f;
		float distance = offset.magnitude;
		// On the anchor itself there is no direction to hold the body in.
		if (distance < 0.001f)
			return;
		
		Vector3 radial = offset / distance;
		position.x = anchor.x + radial.x * ropeLength;
		position.y = anchor.y + radial.y * ropeLength;
		mTransform.position = position;
		
		// What is taken away along the rope includes a little of each step's speed, since a step
		// along the tangent ends slightly off the circle: the swing dies down slowly, as a real one
		// does, and a lotus's push levels off below its cap on short ropes.
		Vector3 velocity = body.velocity;
		float alongRope = velocity.x * radial.x + velocity.y * radial.y;
		velocity.x -= alongRope * radial.x;
		velocity.y -= alongRope * radial.y;
		
		UpdateRotateDirection(radial, velocity);
		
		if (accelerateSwing)
		{
			Vector3 tangent = new Vector3(-radial.y, radial.x, 0f) * _rotateDirection;
			float speed = velocity.x * tangent.x + velocity.y * tangent.y;
			if (speed < MAX_ACCELERATED_SPEED)
				velocity += tangent * Mathf.Min(SWING_ACCELERATION * Time.deltaTime, MAX_ACCELERATED_SPEED - speed);
		}
		
		body.velocity = velocity;
	}
	
	/// <summary>
	/// The sign of the z part of radial x velocity: positive when the body goes round counter-clockwise.
	/// </summary>
	private void UpdateRotateDirection(Vector3 radial, Vector3 velocity)
	{
		float turn = radial.x * velocity.y - radial.y * velocity.x;
		if (Mathf.Abs(turn) > MIN_TURN_SPEED)
			_rotateDirection = turn > 0 ? 1f : -1f;
	}
}
