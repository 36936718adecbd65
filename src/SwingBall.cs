using UnityEngine;

/// <summary>
/// A ball hanging from a point anchorOffset away from where it is placed, swinging to and fro like a
/// pendulum. A ball placed straight below its pivot swings by amplitude degrees either way; one
/// placed to the side swings from that angle.
/// </summary>
public class SwingBall : MonoBehaviour
{
	/// <summary>
	/// The same gravity Swing applies to the lizard, so the ball keeps the game's timing.
	/// </summary>
	private const float GRAVITY = 735.75f;
	
	public Vector3 anchorOffset = new Vector3(0f, 150f, 0f);
	public float amplitude = 30f;
	
	private Vector3 pivot;
	private float length;
	private float startAngle;
	private float swingAngle;
	private float angularFrequency;
	private float baseRotation;
	private float elapsed;
	private bool startsAtRest;
	
	/// <summary>
	/// Read in Start, since the level loader sets anchorOffset after the ball is created.
	/// </summary>
	void Start()
	{
		pivot = transform.position + anchorOffset;
		Vector3 fromPivot = transform.position - pivot;
		fromPivot.z = 0f;
		length = fromPivot.magnitude;
		if (length <= 0f)
			return;
		
		startAngle = MathUtils.AbsoluteAngleBetween(Vector3.down, fromPivot);
		startsAtRest = Mathf.Abs(startAngle) > 1f;
		swingAngle = startsAtRest ? startAngle : amplitude;
		angularFrequency = Mathf.Sqrt(GRAVITY / length);
		baseRotation = transform.eulerAngles.z - startAngle;
	}
	
	/// <summary>
	/// The angle from straight down, in degrees, at this moment of the swing. A ball placed to the
	/// side starts there at rest; one placed below its pivot starts there at full speed.
	/// </summary>
	private float Angle
	{
		get
		{
			float phase = angularFrequency * elapsed;
			return swingAngle * (startsAtRest ? Mathf.Cos(phase) : Mathf.Sin(phase));
		}
	}
	
	void Update()
	{
		if (length <= 0f || OptionsMenuInGame.Paused)
			return;
		
		elapsed += Time.deltaTime;
		float angle = Angle;
		
		Vector3 position = pivot + MathUtils.RotateZ(Vector3.down, angle) * length;
		position.z = transform.position.z;
		transform.position = position;
		
		Vector3 angles = transform.eulerAngles;
		angles.z = baseRotation + angle;
		transform.eulerAngles = angles;
	}
}
