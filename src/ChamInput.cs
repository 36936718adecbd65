/*
 * Gathers pointer input once per frame into a static singleton and decides what a press means for
 * the player: launch, walk, shoot the tongue or nothing. Update derives press, release and hold
 * flags and converts the pointer to a world position. While the pointer is held, it tests the
 * launch state, then the ground the player sits on, then RaycastTongue against anchor and paint
 * objects. Other components read the results through static properties such as CurrentAction,
 * CursorPosition and AnchorHit. Action decisions wait until StartWorking has found the Swing,
 * Chameleon and CameraFollow, a quarter second after Start.
 */
using UnityEngine;

public class ChamInput : MonoBehaviour 
{
	public enum Action 
	{
		SHOOT_TONGUE,
		WALK,
		NO_ACTION,
		CANT_SHOOT,
		LAUNCH,
		ATTACH_TO_TENTACLE_OBJECT
	}
	
	private static ChamInput _singleton = null;
	
	public static ChamInput Singleton
	{
		get
		{
			// The first access with no live instance creates an object carrying this component,
			// whose Awake sets _singleton, and instantiates the cursor prefab alongside it.
			if(_singleton == null)
			{
					_singleton = new GameObject("Input", new System.Type[]{typeof(ChamInput)}).GetComponent<ChamInput>();
					
					
				Instantiate(Resources.Load("Prefabs/ChamCursor"));
			}
			return _singleton;
		}
	}
	
	private Action currentAction = Action.NO_ACTION;
	
	private bool mouseDown;
	private bool mouseReleased;
	
	private bool mousePressed;
	
	private Vector3? anchorPosition;
	
	private static AnchorPoint anchorHit;
	private static Paint paintHit;
	
	
	private const float shakeThreshold = 1.25f;
	private static bool shaking = false;
	
	private CameraFollow camScript;
	private bool started = false;
	
	private Swing player;
	private Chameleon cham;
	

	
	private float scrollX;
	private float scrollY;
	
	private bool zoomed;
	
	
	// Resets the flags used which tell us when our input has just been released or pressed.
	public void Reset()
	{
		mouseReleased = false;
		mouseDown = false;
		mousePressed = false;
	}
	
	public static ChamInput.Action CurrentAction
	{
		get
		{
			return Singleton.currentAction;
		}
	}
	
	public static bool MouseReleased
	{
		get
		{
			return Singleton.mouseReleased;
		}
	}
	
	public static bool MousePressed
	{
		get
		{
			return Singleton.mousePressed;
		}
	}
	
	public static bool MouseDown
	{
		get
		{
			return Singleton.mouseDown;
		}
	}
	
	private Vector3 mousePosition;
	
	private Vector3 cursorPosition;
	private Vector3 walkPosition;
	
	public static Vector3 MousePosition
	{
		get
		{
			return Singleton.mousePosition;
		}
	}
	
	public static Vector3 CursorPosition
	{
		get
		{
			
			return Singleton.cursorPosition;
		}
	}
	
	public static Vector3 WalkPosition
	{
		get
		{
			
			return Singleton.walkPosition;
		}
	}
		
	public static Vector3 AnchorPosition
	{
		get
		{
			Vector3 pos = Vector3.zero;
			// The anchor position is handed out once: reading it clears it, so a second read
			// before the next hit returns Vector3.zero.
			if(Singleton.anchorPosition != null)
					pos = Singleton.anchorPosition.Value;

			Singleton.anchorPosition = null;
			return pos;
		}
	}
	
	public static bool Shake
	{
		get
		{
			// Edge-triggered: returns true only on the frame the shake begins. In the editor that
			// is the Fire2 axis going positive; on devices it is acceleration above 1.25. It
			// rearms once the input drops back.
			if(Application.isEditor)
			{
				if(shaking == false && Input.GetAxis("Fire2") > 0)
				{
					shaking = true;
					return true;
				}
				else if(Input.GetAxis("Fire2") == 0)
				{
					shaking = false;
				}
				
				return false;
			}
			else
			{
				if(shaking == false)
				{
					if (Input.acceleration.magnitude > shakeThreshold)
					{
						shaking = true;
						return true;
					}
				}
				
				if (Input.acceleration.magnitude <= shakeThreshold)
				{
					shaking = false;
				}
				
				return false;
			}
		}
	}

	public static AnchorPoint AnchorHit
	{
		get
		{
			return anchorHit;
		}
	}
	
	
	
	public static Paint PaintHit
	{
		get
		{
			return paintHit;
		}
	}
	
	private void Awake()
	{
		_singleton = this;
	}
	
	private void StartWorking()
	{
		this.player = FindObjectOfType(typeof(Swing)) as Swing;
		this.cham = FindObjectOfType(typeof(Chameleon)) as Chameleon;
		this.camScript = FindObjectOfType(typeof(CameraFollow)) as CameraFollow;
		
		started = true;
	}
	
	private void OnDestroy()
	{
		_singleton = null;
	}
	
	public static Swing Player
	{
		get
		{
			return Singleton.player;
		}
	}
	
	private static int screenshot = 0;
	void Start()
	{
		Invoke("StartWorking", 0.25f);
	}
	
	void Update ()
	{
		// Order matters: the release and press flags compare the new Fire1 state against last
		// frame's mouseDown before it is overwritten.
		mouseReleased = mouseDown && !(Input.GetAxis("Fire1") > 0) ? true : false;
		mousePressed = mouseDown == false && Input.GetAxis("Fire1") > 0 ? true : false;
		mouseDown = Input.GetAxis("Fire1") > 0;
		
		mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		
		// Until StartWorking has run and a Chameleon exists, the scene lookups are retried each
		// frame and no action is computed, though the flags above still update.
		if(!started || cham == null)
		{
			if(cham == null)
			{
				this.player = FindObjectOfType(typeof(Swing)) as Swing;
				this.cham = FindObjectOfType(typeof(Chameleon)) as Chameleon;
				this.camScript = FindObjectOfType(typeof(CameraFollow)) as CameraFollow;
			}
			return;
		}
		
		if(player && player.TongueTransform)
		{
			Vector3 tonguePos = player.TongueTransform.position;
			
			// Puts the pointer's world position at the tongue's depth, or at 0 when there is no
			// tongue.
			mousePosition.z = tonguePos.z;
		}
		else
		{
			mousePosition.z = 0;
		}
		
		// Stop the player from firing the tongue at the same time as shrinking/enlarging the screen
		if(Input.touchCount == 0)
		{
			zoomed = false;	
		}
		else if(Input.touchCount > 1 || zoomed)
		{
			mouseDown = false;	
			mouseReleased = false;
			mousePressed = false;
			zoomed = true;
		}

		if(Input.GetButtonDown("Fire2"))
		{
			// Screenshots are numbered from 1 upward within a run, as Screenshot1.png,
			// Screenshot2.png and so on.
			Application.CaptureScreenshot("Screenshot" + ++screenshot + ".png");
		}
		
		// While the camera's StartUp flag is set, no action is chosen.
		if(camScript && camScript.StartUp)
		{
			currentAction = Action.NO_ACTION;	
			return;
		}
		
		if(mouseDown && player)
		{
			if(camScript && camScript.StartUp)
			{
				return;	
			}

			if(player.GetState == Swing.State.AWAIT_LAUNCH) 
			{
				anchorHit = null;
				cursorPosition = mousePosition;
				currentAction = Action.LAUNCH;
				return;	
			}
			
			GroundRect groundRect = player.SittingOn;
			
			if(groundRect)
			{
				
				Rect rect;
				
				// The walkable rectangle is the ground object's extent at 100 units per scale
				// unit, centred on its position and changed by 250 on one axis by up direction.
				// For a ground at (0,0) with scale (2,1) and up facing up, x spans -100 to 100 and
				// y spans -50 to 300.
				if(player.UpDirection == Vector3.up)
				{
					rect = new Rect(groundRect.transform.position.x - groundRect.transform.localScale.x*50, groundRect.transform.position.y - groundRect.transform.localScale.y * 50, groundRect.transform.localScale.x * 100, groundRect.transform.localScale.y * 100 + 250);
				}
				else if(player.UpDirection == Vector3.right)
				{
					rect = new Rect(groundRect.transform.position.x - groundRect.transform.localScale.x*50, groundRect.transform.position.y - groundRect.transform.localScale.y * 50, groundRect.transform.localScale.x * 100 + 250, groundRect.transform.localScale.y * 100);
				}
				else if(player.UpDirection == Vector3.left)
				{
					rect = new Rect(groundRect.transform.position.x - groundRect.transform.localScale.x*50 , groundRect.transform.position.y - groundRect.transform.localScale.y * 50, groundRect.transform.localScale.x * 100 + 250, groundRect.transform.localScale.y * 100);
				}
				else // down
				{
					rect = new Rect(groundRect.transform.position.x - groundRect.transform.localScale.x*50 , groundRect.transform.position.y - groundRect.transform.localScale.y * 50, groundRect.transform.localScale.x * 100, groundRect.transform.localScale.y * 100 - 250);
				}
				
			// The tongue raycast runs first; walking is considered only if it left the action at
			// NO_ACTION.
			RaycastTongue();
			if(currentAction == Action.NO_ACTION)
			{
				if(rect.Contains(mousePosition))
				{
					cursorPosition = mousePosition;
					currentAction = Action.WALK;
					walkPosition = cursorPosition;
					if(player.UpDirection == Vector3.up || player.UpDirection == -Vector3.up)
					{
						walkPosition.y = player.transform.position.y;
					}
					else
					{
						walkPosition.x = player.transform.position.x;
					}
				}
				else
				{
					// Outside the rectangle, the pointer is projected onto the player's level and
					// a 50-unit ray is cast against the ground layer, opposite to up. Walking is
					// chosen only if that ray hits the same ground the player stands on.
					Vector3 testVector = mousePosition;
					
					if(player.UpDirection == Vector3.up || player.UpDirection == -Vector3.up)
					{
						testVector.y = player.transform.position.y;
					}
					else
					{
						testVector.x = player.transform.position.x;
					}
						
					RaycastHit hit;
					
					if(Physics.Raycast(testVector, -player.UpDirection, out hit, 50, groundLayer))
					{
						if(hit.collider.GetComponent<GroundRect>() == groundRect)
						{
							
							walkPosition = testVector;
							currentAction = Action.WALK;
						}
						else
						{
							currentAction = Action.NO_ACTION;
						}
					}
					else
					{
						currentAction = Action.NO_ACTION;	
					}
				}
			}
			}
			else
			{
				RaycastTongue();
			}
		}	
	}
	
	private const float MAX_RAY_DISTANCE	= 500f;
	
	/// <summary>
	/// Bit masks: ground is layer 8, and tongue targets are layers 9 and 13.
	/// </summary>
	private const int groundLayer = 1 << 8;
	private const int tongueLayers = (1 << 9) | (1 << 13);
	
	void RaycastTongue()
	{
		RaycastHit hit;
			// The ray starts 500 units behind the pointer along z and runs 500 units toward it,
			// ending at the pointer.
			Vector3 origin = mousePosition - Vector3.forward*MAX_RAY_DISTANCE;
			
			if(Physics.Raycast(origin, (mousePosition-origin).normalized, out hit, MAX_RAY_DISTANCE, tongueLayers))
			{
				AnchorPoint anchor = hit.collider.GetComponent<AnchorPoint>();
				if(anchor)
				{
					// A flesh-eating anchor blocks the tongue. An anchor matching the chameleon's
					// colour within 450 units of the tongue becomes the target. Any other anchor
					// gives CANT_SHOOT, except the same anchor still flagged JustTouched, which
					// keeps the previous action.
					if(anchor.FleshEating)
					{
						currentAction = Action.NO_ACTION;
					}
					else if(anchor.color == cham.currentColor && Vector3.Distance(anchor.transform.position, player.TongueTransform.position) <= 450)
					{
						currentAction = Action.SHOOT_TONGUE;
						anchorPosition = hit.collider.transform.position;
						anchorHit = anchor;
						anchorHit.Touched();
					}
					else if(anchor != anchorHit || !anchorHit.JustTouched)
					{
						anchorHit = null;
						currentAction = Action.CANT_SHOOT;
					}
					else if (!anchorHit.JustTouched)
					{
						currentAction = Action.CANT_SHOOT;
					}
					if(!anchor.FleshEating)
					{
						cursorPosition = anchor.transform.position;
					}
				}
				else
				{
					Paint paint = hit.collider.GetComponent<Paint>();
					// Paint is the reverse case: it is a target only when its colour differs from
					// the chameleon's, again within 450 units. The cursor snaps to the paint
					// either way.
					if(paint.PaintColor != cham.currentColor &&  Vector3.Distance(paint.transform.position, player.TongueTransform.position) <= 450)
					{
						currentAction = Action.SHOOT_TONGUE;
						anchorPosition = hit.collider.transform.position;
						paintHit = paint;
						paintHit.Touched();
					}
					else if(paint != paintHit || !paintHit.JustTouched)
					{
						paintHit = null;
						currentAction = Action.CANT_SHOOT;
					}
					else if(paintHit != null && !paintHit.JustTouched)
					{
						currentAction = Action.CANT_SHOOT;
					}
					cursorPosition = paint.transform.position;
				}
			}
			else if((anchorHit && !anchorHit.JustTouched) || anchorHit == null)
			{
				anchorHit = null;
				cursorPosition = mousePosition;
				currentAction = (player.GetState == Swing.State.AWAIT_LAUNCH ? Action.LAUNCH : Action.NO_ACTION);
			}
	}
}
