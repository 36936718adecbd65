using UnityEngine;

/// <summary>
/// A blob of paint (layer 13). Licked by a lizard of another colour, it is pulled in and eaten, and
/// the lizard takes PaintColor.
/// </summary>
public class Paint : Eatable
{
	/// <summary>
	/// Seconds JustTouched stays true after each Touched call, as on AnchorPoint.
	/// </summary>
	public const float TOUCH_TIME = 0.25f;
	
	/// <summary>
	/// Units a second the paint moves towards the mouth while caught.
	/// </summary>
	public const float PULL_SPEED = 750f;
	
	/// <summary>
	/// Paint left in the level: each one adds itself on Awake, and Swing takes one off when it is eaten.
	/// </summary>
	public static int numPaint = 0;
	
	public GroundRect.GroundColor PaintColor = GroundRect.GroundColor.Blue;
	
	public Transform Transform;
	
	public float touchTimer;
	
	public bool JustTouched
	{
		get { return touchTimer > 0; }
	}
	
	void Awake()
	{
		Transform = transform;
		numPaint++;
	}
	
	public void Touched()
	{
		touchTimer = TOUCH_TIME;
	}
	
	void Update()
	{
		if (OptionsMenuInGame.Paused)
			return;
		
		if (touchTimer > 0)
			touchTimer -= Time.deltaTime;
	}
	
	/// <summary>
	/// Moves the paint straight towards origin by PULL_SPEED per second, without passing it.
	/// </summary>
	public override void Pull(Vector3 origin)
	{
		Transform.position = Vector3.MoveTowards(Transform.position, origin, PULL_SPEED * Time.deltaTime);
	}
}
