/*
 * Runs the player chameleon as a per-frame state machine: Update reads ChamInput, advances the
 * current State (falling, walking on floors or mossy walls, swinging or zipping on a tongue,
 * riding a wind funnel, waiting to be flung, reeling in a bug) and writes the result back to the
 * transform. A tongue shot passes from ShootTongue to TongueUpdate on an animation frame, then
 * CheckLaunchedTongue searches outward until AttachToAnchor or CatchBug takes over. ZipTo then
 * picks SWING via RopeSim or a scripted ZIPTO pull. ReleaseTongue detaches and bumps the static
 * counters that Start loaded from P31Prefs. Moss and funnels call in through public counters and
 * methods.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registers with PauseManager at the end of Start and unregisters in OnDestroy; OnPause and
/// OnResume park and restore the rigidbody velocity across a pause.
/// </summary>
public class Swing : MonoBehaviour, IPausable
{
    private const float WALK_SPEED = 300f;
    /// <summary>
    /// Distance scale shared by the zip and swing code: ZipTo swings directly when the tongue is
    /// within RADIUS*2 = 320 of the anchor, ZipToPart1Ver2 builds its tangent circle with it, the
    /// FLING start value divides by RADIUS*2.8125 = 450, and slackPower is interpolated over it.
    /// </summary>
    private const float RADIUS = 160f;
    private const float SWING_LOW = Mathf.PI / 8f;
    private const float SWING_HIGH = Mathf.PI * 7f / 8f;
	/// <summary>
	/// Scales the release speed cap in ZIPTO (750*0.75 = 562.5) and the upward pop in Die (200*0.75
	/// = 150), and is also passed to one whoosh clip.
	/// </summary>
	private const float SPEED_MULTIPLIER = 0.75f;
	/// <summary>
	/// Used for more than roll speed: it is also the bug pickup distance in CATCH_BUG, the
	/// multiplier on a GroundRect's localScaleX/localScaleY when placing the body against it, the
	/// floor ray length in ChangeToFloorColor, the walk cursor lift and the dust offset.
	/// </summary>
	private const float MIN_ROLL_SPEED = 50f;
	/// <summary>
	/// Rate, in units per second per second, at which a roll's horizontal speed bleeds off in
	/// STATIONARY; SWING also reuses it as the speed below which the whoosh latch resets.
	/// </summary>
	private const float ROLL_SPEED_DECREASE = 500f;
	/// <summary>
	/// Bounds in seconds handed to TimerManager.Create together with Squint in Start.
	/// </summary>
	private const float SQUINT_MIN = 3f;
	private const float SQUINT_MAX = 5f;
	private const float ROLL_SPEED = 300f;
	private const float EXTRA_ROLL_AT = 580f;
	/// <summary>
	/// Number of predicted-trajectory dots shown while aiming in AWAIT_LAUNCH; UpdateTrail samples
	/// them at 0.1, 0.2 … 0.9 seconds.
	/// </summary>
	private const int NUM_TRAIL_DOTS = 9;
	
	/// <summary>
	/// Update's switch has a case for FUNNEL_TOP, FUNNEL, AWAIT_LAUNCH, DEAD, WALK_WALL, WALK,
	/// CATCH_BUG, STATIONARY, ZIPTO, SWING and FALL; any other value runs none of those cases but
	/// still reaches the release step and the position write.
	/// </summary>
	public enum State {SWING, FALL, FALL_LEFT, FALL_RIGHT, ZIPTO, STATIONARY, CATCH_BUG, WALK, DEAD, AWAIT_LAUNCH, FUNNEL, FUNNEL_TOP, WALK_WALL, JUMP}
    /// <summary>
    /// Signature of exitedFunnel, which ExitFunnel invokes when the chameleon leaves its current
    /// funnel while in FUNNEL.
    /// </summary>
    public delegate void FunnelEvent();
    /// <summary>
    /// Set by AttachToAnchor from the anchor type (DOWN for SWING and LOTUS, LEFT for HELICOPTER,
    /// PLUIS and FLING) and read by ZIPTO to choose the zip speed and what happens when the zip
    /// ends.
    /// </summary>
    private enum GroundNormal {UP, DOWN, LEFT, RIGHT}
    
    /// <summary>
    /// Starts in FALL so the chameleon drops onto the floor; Start also forces FALL again after its
    /// Stationary call.
    /// </summary>
    private State iState = State.FALL;
    /// <summary>
    /// Start overwrites both values (MAX_DIST stays 450, SPEED goes from 15000 to 20000);
    /// CheckLaunchedTongue grows the tongue's search distance by SPEED per second up to MAX_DIST*2
    /// = 900.
    /// </summary>
    private float MAX_DIST = 450f;
    private float SPEED = 15000f;
    
    /// <summary>
    /// Moss pieces registered per surface direction while on the ground; ClearMoss calls FallApart
    /// on the list matching the current up direction and empties it.
    /// </summary>
    private List<Moss> mossUp = new List<Moss>();
    private List<Moss> mossDown = new List<Moss>();
    private List<Moss> mossLeft = new List<Moss>();
    private List<Moss> mossRight = new List<Moss>();
	
    /// <summary>
    /// Zip progress from 0 to 1 in ZIPTO; ZipTo resets it, AttachToAnchor gives FLING anchors a
    /// distance-based start, and a mid-zip release reads it to derive the release velocity.
    /// </summary>
    private float t;
	
    private Vector3 launchDir = Vector3.right;
    private Vector3 wallWalkUpDir = Vector3.right;
    /// <summary>
    /// Point the current zip starts from; SideLatch and the ZipToPart1 functions interpolate from
    /// here toward anchor.
    /// </summary>
    private Vector3 launchPosition = Vector3.zero;
    /// <summary>
    /// Velocity saved by OnPause and handed back by OnResume.
    /// </summary>
    private Vector3 oldVelocity = Vector3.zero;
    /// <summary>
    /// Seconds accumulated in SWING while a PLUIS or HELICOPTER anchor drags the chameleon against
    /// or near ground; past 0.5 it gives up. ZipTo resets it.
    /// </summary>
    private float collisionTimer = 0f;

    /// <summary>
    /// Rewritten at the top of every Update from iState, before the pause check, so it tracks DEAD
    /// even while paused; Awake clears it.
    /// </summary>
    public static bool Dead;
    /// <summary>
    /// Public counters lowered by one in every FixedUpdate; InMoss treats a side as mossy only
    /// while its counter is above zero, so whatever raises them must keep doing so each step.
    /// </summary>
    public int inMossUp = 0;
    public int inMossDown = 0;
    public int inMossLeft = 0;
    public int inMossRight = 0;
    /// <summary>
    /// While above zero, InMoss reports no moss on any side; ClearMoss sets it to 2, which stops
    /// blocking after two FixedUpdate steps (2, 1, 0).
    /// </summary>
    public int inMoss = 0;
    /// <summary>
    /// Seconds spent inside funnels, loaded in Start under a key built from the player alias and
    /// grown each FUNNEL frame; the Changed flags mark which stored values moved since Start.
    /// </summary>
    public static float funnelTimer = 0;
	public static bool blossomAchievementChanged = false;
	public static bool flingAchievementChanged = false;
	public static bool funnelAchievementChanged = false;
	public static bool tasteAchievementChanged = false;
	/// <summary>
	/// Use counts for LOTUS, FLING and flesh-eating anchors; -1 means nothing was stored.
	/// ReleaseTongue lifts -1 to 0 before counting and stops at 100.
	/// </summary>
	public static int blossom = -1;
	public static int fling = -1;
	public static int taste = -1;
	
	public ParticleSystem walkParticle = null;
	public ParticleSystem walkDustParticle = null;
	public ParticleSystem LandParticle = null;
	public ParticleSystem LandDustParticle = null;
	public ParticleSystem DustParticle = null;
	public ParticleSystem rollParticle = null;
	public ParticleSystem rollDustParticle = null;
	public ParticleSystem DoornParticle = null;
	public AudioSource voice = null;
	
    private float checkDist;
    /// <summary>
    /// Null whenever the tongue holds nothing; otherwise the anchor or bug position. SWING and
    /// ZIPTO cast it to Vector3, so it must be set in those states.
    /// </summary>
    private Vector3? anchor;
    private AnchorPoint flowerHit;
    private Vector3 offset;
    private bool launched;
    private Collider mCollider;
    public Object walkObject;
    private GameObject walkCursor;
    public TronTrail trail;
    private Renderer trailRenderer;
    private Transform tongueTransform;
    private Vector3 anchorPosition;
    private AnchorPoint.AnchorType anchorType;
    private PackedSprite chamSprite;
    private Tongue tongue;
    private RopeSim ropeScript;
    private Chameleon chamScript;
    private Eatable caughtBug;
    /// <summary>
    /// Set by the release step when a new anchor is picked; the next Update with the tongue hidden
    /// fires the air shot, because ReleaseTongue runs later in that same frame.
    /// </summary>
    private bool airShotNextFrame;
    /// <summary>
    /// Seconds since AttachToAnchor; the release step and the funnel methods use it to ignore
    /// re-taps and funnel triggers right after attaching.
    /// </summary>
    private float stuckTimer;
    private GroundNormal groundNormal;
    private GroundRect sittingOn;
    internal AnchorPoint stuckTo;
    private AnchorPoint anchorToAttachTo;
    private CameraFollow cameraFollowing;
    /// <summary>
    /// Diagonal of a square whose side is the box collider's width; see Start.
    /// </summary>
    private float diagonal;
    private BugSpawn bug;
    private bool autoAttach;
    private AnchorPoint autoAttachTo;
    private Paint paintHit;
    private bool grounded;
    private float fallTimer;
    private bool yelled;
    private bool whooshed;
    /// <summary>
    /// Landing count; Awake zeroes it and Stationary adds one each time it is entered from FALL.
    /// </summary>
    public static int landed;
    private Vector3 baseParticlePos;
    private bool shotTongue;
    private Vector3 launchVelocity;
    private AnchorPoint launchAnchor;
    private bool storeWalk;
    private bool getEaten;
    private AudioClip bugEat;
    private int munchin;
    /// <summary>
    /// Seconds airborne since letting go of an anchor; AttachToAnchor checks it against two seconds
    /// for the NinjaReptile report.
    /// </summary>
    private float airTimer;
    private bool airTime;
    private float fleshEatingDistance;
    private bool fleshEating;
    private Vector3 walkTarget;
    private Vector3 walkCursorTarget;
    private Vector3 walkDirection;
    private bool eatingBug;
    /// <summary>
    /// 1 when Stationary started a roll, 0 otherwise; a roll skips the immediate CheckForBug.
    /// </summary>
    private int rollCount;
    private bool shouldCheckForBug;
    private bool goingToEatBug;
    private float returnAngle;
    private Vector3 launchedPos;
    private Vector3 launchedVel;
    private Sprite[] trailDots;
    private bool dotsVisible;
    private WindFunnel currentFunnel;
    private WindFunnel previousFunnel;
    public FunnelEvent exitedFunnel;
    /// <summary>
    /// Seconds since the last funnel attempt; both funnel states and TryEnterFunnel zero it, and
    /// EnterFunnel lets a swing be pulled into a funnel once it exceeds 0.5.
    /// </summary>
    private float tryTimer;
    private RaycastHit collisionInfo;
	
    /// <summary>
    /// Records a Moss under its surface direction, ignoring duplicates; calls arrive only while on
    /// the ground (WALK, WALK_WALL, STATIONARY) and are dropped in any other state. A direction
    /// that is none of the four axes matches no list.
    /// </summary>
    internal void AddMoss(Vector3 upDir, Moss toAdd)
    {
        if (iState != State.WALK && iState != State.WALK_WALL && iState != State.STATIONARY)
        {
            return;
        }
        if (upDir == Vector3.up && !mossUp.Contains(toAdd))
            mossUp.Add(toAdd);
        if (upDir == Vector3.down && !mossDown.Contains(toAdd))
            mossDown.Add(toAdd);
        if (upDir == Vector3.right && !mossRight.Contains(toAdd))
            mossRight.Add(toAdd);
        if (upDir == Vector3.left && !mossLeft.Contains(toAdd))
            mossLeft.Add(toAdd);
    }
    
    /// <summary>
    /// Mirror of AddMoss with the same state gate, so moss left while airborne stays listed until
    /// ClearMoss or a later grounded RemoveMoss.
    /// </summary>
    internal void RemoveMoss(Vector3 upDir, Moss toRemove)
    {
        if (iState != State.WALK && iState != State.WALK_WALL && iState != State.STATIONARY)
        {
            return;
        }
        if (upDir == Vector3.up && mossUp.Contains(toRemove))
            mossUp.Remove(toRemove);
        if (upDir == Vector3.down && mossDown.Contains(toRemove))
            mossDown.Remove(toRemove);
        if (upDir == Vector3.right && mossRight.Contains(toRemove))
            mossRight.Remove(toRemove);
        if (upDir == Vector3.left && mossLeft.Contains(toRemove))
            mossLeft.Remove(toRemove);
    }
    
    /// <summary>
    /// Whether the surface facing upDirection counts as mossy; inMoss &gt; 0 forces false, and so
    /// does a non-axis direction. Unity's Vector3 == compares approximately, so nearly axis-aligned
    /// collision normals still match.
    /// </summary>
    private bool InMoss(Vector3 upDirection)
    {
        if (inMoss > 0)
            return false;
        if (upDirection == Vector3.up)
        {
            return inMossUp > 0;
        }
        if (upDirection == Vector3.down)
        {
            return inMossDown > 0;
        }
        if (upDirection == Vector3.right)
        {
            return inMossRight > 0;
        }
        if (upDirection == Vector3.left)
        {
            return inMossLeft > 0;
        }
        return false;
    }
    
    public State GetState
    {
        get { return iState; }
    }
    
    public GameObject WalkCursor
    {
        get { return walkCursor; }
    }
    
    public Transform TongueTransform
    {
        get { return tongueTransform; }
    }
    
    public PackedSprite Sprite
    {
        get { return chamSprite; }
    }
    
    public GroundRect SittingOn
    {
        get { return sittingOn; }
    }
    
    /// <summary>
    /// The outward normal of the surface last stood on; it is not reset when leaving the ground, so
    /// airborne code still sees the old surface.
    /// </summary>
    public Vector3 UpDirection
    {
        get { return wallWalkUpDir; }
    }
    
    /// <summary>
    /// Resets the static Dead and landed for the new scene and caches the trail renderer so Update
    /// can toggle it.
    /// </summary>
    private void Awake()
    {
        Swing.Dead = false;
        this.trailRenderer = this.trail.renderer;
        landed = 0;
    }
    
    /// <summary>
    /// Loads stored progress, creates the hidden walk cursor, caches child components and puts the
    /// chameleon into a falling, upright state; Update relies on the references cached here.
    /// </summary>
    private void Start()
    {
        this.baseParticlePos = this.rollParticle.transform.localPosition;
        // Each value is stored under a name plus the player alias, so progress is per alias; a
        // missing Funnel key resets funnelTimer to 0, while a missing counter keeps whatever the
        // static already held.
        if (P31Prefs.HasKey("Blossom" + GameCenterBinding.playerAlias()))
        {
            Swing.blossom = P31Prefs.getInt("Blossom" + GameCenterBinding.playerAlias());
        }
        if (P31Prefs.HasKey("Fling" + GameCenterBinding.playerAlias()))
		{
			Swing.fling = P31Prefs.getInt("Fling" + GameCenterBinding.playerAlias());
		}
        if (P31Prefs.HasKey("Taste" + GameCenterBinding.playerAlias()))
        {
            Swing.taste = P31Prefs.getInt("Taste" + GameCenterBinding.playerAlias());
        }
        if (P31Prefs.HasKey("Funnel" + GameCenterBinding.playerAlias()))
        {
            Swing.funnelTimer = P31Prefs.getFloat("Funnel" + GameCenterBinding.playerAlias());
        }
        else
        {
            Swing.funnelTimer = 0;
        }
        Swing.blossomAchievementChanged = false;
		Swing.flingAchievementChanged = false;
        Swing.funnelAchievementChanged = false;
        Swing.tasteAchievementChanged = false;
        // The cursor is a separate scene object, which OnDestroy removes explicitly.
        this.walkCursor = Instantiate(this.walkObject) as GameObject;
        this.walkCursor.active = false;
        this.tongueTransform = this.GetComponentInChildren<Tongue>().transform;
        this.cameraFollowing = FindObjectOfType(typeof(CameraFollow)) as CameraFollow;
        this.tongue = this.GetComponentInChildren<Tongue>();
        this.chamSprite = this.GetComponentInChildren<PackedSprite>();
        this.chamScript = this.GetComponent<Chameleon>();
        MAX_DIST = 450f;
        SPEED = 20000f;
        this.ropeScript = this.GetComponent<RopeSim>();
        // Runs once after 0.25 s; it only finds a floor within 50 units straight below and then
        // adopts that floor's color.
        Invoke("ChangeToFloorColor", 0.25f);
        this.mCollider = this.GetComponentInChildren<Collider>();
        // For example a collider width of 50 gives sqrt(2·50²) ≈ 70.7.
        this.diagonal = ((BoxCollider) this.mCollider).bounds.size.x;
        this.diagonal = Mathf.Sqrt(2f * this.diagonal * this.diagonal);
        
        // Stationary sets facing, wallWalkUpDir = up and the camera, and because iState starts as
        // FALL it also counts one landing; the state is then put back to FALL so gravity applies
        // until a real landing.
        this.Stationary(Vector3.up);
        this.iState = State.FALL;
        this.bug = FindObjectOfType(typeof(BugSpawn)) as BugSpawn;
        
		// Trail dots are built only when the level holds at least one FLING anchor, and the loop
		// stops at the first one; the same nine dots serve every launch and OnDestroy removes
		// them.
		Object[] objects = FindObjectsOfType(typeof(AnchorPoint));
		
		foreach(AnchorPoint anchorPoint in objects)
		{
			if(anchorPoint.type == AnchorPoint.AnchorType.FLING)
			{
				if(this.trailDots == null)
				{
					this.trailDots = new Sprite[NUM_TRAIL_DOTS];
					
					Object dotObj = Resources.Load("prefabs/ingamepagedot");
					
					for(int i = 0; i < this.trailDots.Length; i++)
					{
						GameObject dot = Instantiate(dotObj) as GameObject;
						this.trailDots[i] = dot.GetComponent<Sprite>();
					}
					
					for(int i = 0; i < this.trailDots.Length; i++)
					{
						this.trailDots[i].gameObject.active = false;
					}
					
					dotObj = null;
				}
				break;
			}
		}

        // Hands Squint to TimerManager with the 3 and 5 second bounds; Squint itself decides
        // whether an idle squint fits the moment.
        TimerManager.Create(this.Squint, Swing.SQUINT_MIN, Swing.SQUINT_MAX, true, true);
        Register();
    }
    
    /// <summary>
    /// Plays the alert voice and the Squint animation only while resting: STATIONARY, animation
    /// index 0, and no bug being eaten or approached.
    /// </summary>
    private void Squint()
    {
        if (this.iState == State.STATIONARY && !this.eatingBug && this.chamSprite.CurAnimIndex == 0 && !this.goingToEatBug)
        {
            AudioManager.Play(this.voice, AudioManager.SFX.VOICE_ALERT, 0.25f);
            this.chamSprite.PlayAnim("Squint");
        }
    }
    
    /// <summary>
    /// Turns the sprite so its up axis points from the tongue base to anchor; flesh-eating anchors
    /// add 180°, turning the sprite the other way round. Nothing happens while anchor is null, and
    /// stuckTo must be set.
    /// </summary>
    private void LookAtAnchor()
    {
        if(this.anchor != null)
        {
            Vector3 dirToLook = (Vector3)this.anchor - this.tongueTransform.position;
            if (this.stuckTo.FleshEating)
            {
                this.chamSprite.transform.localRotation = Quaternion.Euler(0f, 0f, MathUtils.AbsoluteAngleBetween(Vector3.up, dirToLook.normalized) + 180);
            }
            else
            {
                this.chamSprite.transform.localRotation = Quaternion.Euler(0f, 0f, MathUtils.AbsoluteAngleBetween(Vector3.up, dirToLook.normalized));
            }
        }
    }
    
    /// <summary>
    /// Starts a shot by animation only; the tongue itself appears later in TongueUpdate on the
    /// animation's event frame. On a surface it stops horizontal motion, picks Lowshot or Lick and
    /// orients the sprite to surface and aim side; otherwise it plays Airshot turned toward
    /// launchDir and plays the shot sounds at once.
    /// </summary>
    private void ShootTongue(bool fromAir)
    {
        this.chamSprite.SetAnimFrameDelegate(this.TongueUpdate);
        if (this.iState == State.STATIONARY)
        {
            Vector3 velocity = this.rigidbody.velocity;
            velocity.x = 0f;
            this.rigidbody.velocity = velocity;
            if (this.UpDirection == Vector3.up || this.UpDirection == Vector3.down)
            {
                // |x| of the unit aim above 0.707 (cos 45°) means the aim runs closer to along the
                // floor than away from it, which gets Lowshot; the wall branch tests y for the
                // same reason.
                if (Mathf.Abs(this.launchDir.normalized.x) > 0.707)
                {
                    this.chamSprite.PlayAnim("Lowshot");
                }
                else
                {
                    this.chamSprite.PlayAnim("Lick");
                }
            }
            else
            {
                if (Mathf.Abs(this.launchDir.normalized.y) > 0.707)
                {
                    this.chamSprite.PlayAnim("Lowshot");
                }
                else
                {
                    this.chamSprite.PlayAnim("Lick");
                }
            }
            
            Vector3 angles = this.chamSprite.transform.localRotation.eulerAngles;
            // The sign of this angle tells which side of the surface normal the aim lies on and
            // picks the facing (y 0 or 180); on walls z then becomes ±90 according to that facing.
            float angleBetw = MathUtils.AbsoluteAngleBetween(this.UpDirection, -this.launchDir);
            
            if (this.UpDirection == Vector3.up)
            {
                angles.z = 0f;
            }
            else if (this.UpDirection == -Vector3.up)
            {
                angles.z = 180f;
            }
            
            if (angleBetw >= 0)
            {
                angles.y = 0f;
            }
            else
            {
                angles.y = 180;
            }
            
            if (this.UpDirection == Vector3.left)
            {
                angles.z = angles.y == 0f ? 90 : -90;
            }
            else if (this.UpDirection == Vector3.right)
            {
                angles.z = angles.y == 0f ? -90 : 90;
            }
            
            this.chamSprite.transform.localRotation = Quaternion.Euler(angles);
        }
        else
        {
            // In the air the facing is reset and the sprite is turned straight from launchDir,
            // ignoring any surface orientation.
            Vector3 angles = this.chamSprite.transform.localRotation.eulerAngles;
            angles.y = 0f;
            this.chamSprite.transform.localRotation = Quaternion.Euler(angles);
            this.chamSprite.PlayAnim("Airshot");
            
            this.chamSprite.transform.localRotation = Quaternion.identity;
            this.chamSprite.transform.Rotate(0f, 0f, MathUtils.AbsoluteAngleBetween(Vector3.up, this.launchDir.normalized));
            AudioManager.Play(AudioManager.SFX.FLOWER_DUD, 1f);
            AudioManager.Play(this.audio, AudioManager.SFX.TONG_SCHIET2, 0.5f, 0.25f, true);
        }
        
        this.shotTongue = true;
    }
    
    /// <summary>
    /// Frame callback set by ShootTongue: on frame 10 of Lick or Lowshot, or frame 3 of Airshot, it
    /// aims the tongue along launchDir, shows it, sets launched so CheckLaunchedTongue starts
    /// searching, and removes itself. Any other animation uses event frame 0.
    /// </summary>
    private void TongueUpdate(SpriteBase sprite, int frame)
    {
        int eventFrame = 0;
        
        switch (this.chamSprite.animations[this.chamSprite.CurAnimIndex].name)
        {
        case "Lick":
            eventFrame = 10;
            break;
        case "Airshot":
            eventFrame = 3;
            break;
        case "Lowshot":
            eventFrame = 10;
            break;
        }
        
        if (frame == eventFrame)
        {
            this.tongueTransform.localRotation = Quaternion.identity;
            this.tongueTransform.Rotate(0f, 0f, MathUtils.AbsoluteAngleBetween(Vector3.up, this.launchDir));
            this.launched = true;
            this.tongue.Show();
            this.chamSprite.SetAnimFrameDelegate(null);
            this.shotTongue = false;
            // Airshot already played these sounds in ShootTongue, so only ground shots play them
            // here.
            if (this.chamSprite.animations[this.chamSprite.CurAnimIndex].name != "Airshot")
            {
                AudioManager.Play(AudioManager.SFX.FLOWER_DUD, 1f);
                AudioManager.Play(this.audio, AudioManager.SFX.TONG_SCHIET2, 0.5f, 0.25f, true);
            }
        }
    }
    
    /// <summary>
    /// Entered at the end of a LEFT/RIGHT zip: hides sprite and tongue, activates the anchor's
    /// cannon and parks the incoming velocity in launchVelocity so Launch can reuse its speed.
    /// stuckTo must be set.
    /// </summary>
    private void AwaitLaunch(AnchorPoint anchor)
    {
        this.iState = State.AWAIT_LAUNCH;
        this.autoAttachTo = null;
        this.chamSprite.gameObject.SetActiveRecursively(false);
        this.tongue.Hide();
        this.stuckTo.ActivateCannon();
        this.launchVelocity = this.rigidbody.velocity;
        this.rigidbody.velocity = Vector3.zero;
        this.launchAnchor = anchor;
    }
    
    /// <summary>
    /// Fires toward the pointer at the parked speed, e.g. 600 units/s in becomes 600 units/s toward
    /// the pointer. ReleaseTongue runs first while the velocity is still zero, so the FLING counter
    /// is bumped and no speed cap applies before the state returns to FALL.
    /// </summary>
    public void Launch()
    {
        AudioManager.Play(this.audio, AudioManager.SFX.CANNON_LAUNCH);
        this.ReleaseTongue();
        Vector3 offsetVec = ChamInput.MousePosition;
        offsetVec.z = this.transform.position.z;
        Vector3 direction = (offsetVec - this.transform.position).normalized;
        this.rigidbody.velocity = direction * launchVelocity.magnitude;
        this.chamSprite.gameObject.SetActiveRecursively(true);
        this.chamSprite.PlayAnim("Jump");
        this.tongue.Show();
        this.iState = State.FALL;
    }
    
    /// <summary>
    /// Setting getEaten forces ZipTo down its ZIPTO branch even for anchor types that would
    /// normally swing.
    /// </summary>
    public void GetEaten()
    {
        this.getEaten = true;
        this.ZipTo();
    }
    
    /// <summary>
    /// Decides how an attachment proceeds: SWING hands the body to RopeSim around anchor, ZIPTO
    /// plays a scripted pull computed in Update. anchor and stuckTo must already be set, as
    /// AttachToAnchor does before calling it.
    /// </summary>
    private void ZipTo()
    {
        if(this.iState == State.STATIONARY)
        {
            if(this.sittingOn)
            {
                this.sittingOn.Departed();
            }
            this.sittingOn = null;
        }
        // SWING is chosen for SWING, LOTUS, PLUIS and HELICOPTER anchors, and for any other
        // non-FLING anchor reached within 320 units while not standing; being eaten overrides all
        // of this. A FLING anchor therefore always zips.
        if(!this.getEaten && ((Vector3.Distance(this.tongueTransform.position, (Vector3) this.anchor) < RADIUS*2f && this.iState != State.STATIONARY && this.anchorType != AnchorPoint.AnchorType.FLING) || this.anchorType == AnchorPoint.AnchorType.SWING || this.anchorType == AnchorPoint.AnchorType.LOTUS || this.anchorType == AnchorPoint.AnchorType.PLUIS || this.anchorType == AnchorPoint.AnchorType.HELICOPTER))
        {
            this.tongue.ShouldSlack = true;
            this.ropeScript.Enable((Vector3) this.anchor);
            // An initial push of 250 units toward the anchor, its vertical part forced upward, is
            // passed to the anchor through Hit.
            Vector3 tangent = -(this.tongueTransform.position - (Vector3) this.anchor).normalized*250f;
            if(tangent.y < 0)
            {
                tangent.y *= -1f;
            }
            this.collisionTimer = 0f;
            this.ropeScript.accelerateSwing = this.anchorType == AnchorPoint.AnchorType.LOTUS;
            this.iState = State.SWING;
            this.stuckTo.Hit(tangent);
        }
        else
        {
            if(this.getEaten)
            {
                AudioManager.Play(this.audio, Random.value >= 0.5f ? AudioManager.SFX.WORM_SLIJM_1 : AudioManager.SFX.WORM_SLIJM_2, 0.25f);
            }
            this.collisionTimer = 0f;
            this.t = 0f;
            // The zip starts from the body position plus the tongue's local offset; velocity is
            // cleared because ZIPTO moves the transform directly.
            this.launchPosition = this.transform.position + this.tongueTransform.localPosition;
            this.rigidbody.velocity = Vector3.zero;
            this.iState = State.ZIPTO;
        }
    }
    
    /// <summary>
    /// One frame of the state machine. The position is read into updatePosition before the switch,
    /// cases may overwrite it, and it is written back at the end; a break inside a case skips the
    /// rest of that case but not the release step or the write-back.
    /// </summary>
    private void Update()
    {
        // Counted even while paused.
        this.tryTimer += Time.deltaTime;
        Swing.Dead = this.iState == State.DEAD;
        // While the in-game options menu pauses the game nothing below runs, including gravity,
        // input and the state cases.
        if (OptionsMenuInGame.Paused)
        {
            return;
        }
        this.trail.trailActive = this.iState == State.SWING || this.iState == State.FALL;
        this.trailRenderer.enabled = this.trail.trailActive;
        // Theme 2 drives the dust variants of the walk and roll emitters; every other theme drives
        // the plain pair.
        if (LevelLoader.currentTheme == 2)
        {
            this.walkDustParticle.enableEmission = this.iState == State.WALK;
            this.rollDustParticle.enableEmission = this.chamSprite.CurAnimIndex == 12;
        }
        else
        {
            this.walkParticle.enableEmission = this.iState == State.WALK;
            this.rollParticle.enableEmission = this.chamSprite.CurAnimIndex == 12;
        }
        // Gravity is applied by hand at 735.75 units/s² whenever not grounded; one 1/60 s frame
        // lowers vertical speed by about 12.3.
        if (!this.grounded)
        {
            Vector3 velocity = this.rigidbody.velocity;
            velocity.y -= 735.75f*Time.deltaTime;
            this.rigidbody.velocity = velocity;
        }
        // A retracted but still-visible tongue is tidied here: its frame callback is cleared, a
        // standing chameleon returns to Idle unless animation index 6 is playing, and the tongue
        // is hidden.
        if(this.tongue.isVisible && this.tongue.retracted)
        {
            this.chamSprite.SetAnimFrameDelegate(null);
            if (this.iState == State.STATIONARY && this.chamSprite.CurAnimIndex != 6)
            {
                this.chamSprite.PlayAnim("Idle");
            }
            this.tongue.Hide();
        }
        else if(!this.tongue.isVisible && this.airShotNextFrame)
        {
            this.ShootTongue(true);
            this.airShotNextFrame = false;
            this.autoAttach = true;
            this.autoAttachTo = ChamInput.AnchorHit;
        }
        // Slack rendering only belongs to SWING.
        if(this.iState != Swing.State.SWING && this.tongue.ShouldSlack)
        {
            this.tongue.ShouldSlack = false;
        }
        Vector3 updatePosition = this.transform.position;
        switch(this.iState)
        {
        // Held at the mouth of an upright funnel: no motion, the sprite spins 180° per second, and
        // a released touch on a tentacle target or freshly touched anchor attaches directly within
        // 105 units or otherwise shoots toward it with auto-attach.
        case State.FUNNEL_TOP:
            this.tryTimer = 0f;
            this.rigidbody.velocity = Vector3.zero;
            this.chamSprite.transform.Rotate(0f, 0f, Time.deltaTime * 180f);
            if (ChamInput.MouseReleased)
            {
                if (ChamInput.CurrentAction == ChamInput.Action.ATTACH_TO_TENTACLE_OBJECT || (ChamInput.AnchorHit && ChamInput.AnchorHit.JustTouched))
                {
                    if(!this.launched && !this.eatingBug && !HudManager.MenuActive)
                    {
                        if (ChamInput.AnchorHit)
                        {
                            // 105 units is the reach at which attaching skips the tongue flight;
                            // FUNNEL, STATIONARY, FALL and the release step use the same limit.
                            if (Vector3.Distance(ChamInput.AnchorHit.transform.position, this.tongueTransform.position) < 105f)
                            {
                                this.AttachToAnchor(ChamInput.AnchorHit);
                                break;
                            }
                            else
                            {
                                this.autoAttach = true;
                                this.autoAttachTo = ChamInput.AnchorHit;
                                this.LaunchTongue(ChamInput.AnchorPosition);
                            }
                        }
                    }
                }
            }
            this.CheckLaunchedTongue();
            this.cameraFollowing.CalculateViewPositionStationary(true);
            break;
        // Carried up the funnel: without a current funnel the chameleon falls, otherwise funnel
        // time accrues and position is moved directly with velocity held at zero.
        case State.FUNNEL:
            this.tryTimer = 0f;
            if(this.currentFunnel == null)
            {
                this.iState = State.FALL;
            }
            else
            {
                Swing.funnelTimer += Time.deltaTime;
                Swing.funnelAchievementChanged = true;
                // The offset is rotated into the funnel's frame so rotated.x is the sideways
                // distance from its axis whatever the funnel's tilt.
                float xOffset = updatePosition.x - this.currentFunnel.transform.position.x;
                float yOffset = updatePosition.y - this.currentFunnel.transform.position.y;
                Vector3 offsetVec = new Vector3(xOffset, yOffset, 0f);
                Vector3 rotated = MathUtils.RotateZ(offsetVec, -this.currentFunnel.transform.eulerAngles.z);
                float offsetX = rotated.x;
                this.rigidbody.velocity = Vector3.zero;
                // Each frame removes 5% of that sideways distance (100 units off-axis moves 5
                // closer) and rises 150 units per second along the funnel's up.
                updatePosition -= offsetX * this.currentFunnel.transform.right * 0.05f;
                updatePosition += this.currentFunnel.transform.up * Time.deltaTime * 150f;
                this.chamSprite.transform.Rotate(0f, 0f, Time.deltaTime * 180f);
                if (ChamInput.MouseReleased)
                {
                    if (ChamInput.CurrentAction == ChamInput.Action.ATTACH_TO_TENTACLE_OBJECT || (ChamInput.AnchorHit && ChamInput.AnchorHit.JustTouched))
                    {
                        if(!this.launched && !this.eatingBug && !HudManager.MenuActive)
                        {
                            if (ChamInput.AnchorHit)
                            {
                                if (Vector3.Distance(ChamInput.AnchorHit.transform.position, this.tongueTransform.position) < 105f)
                                {
                                    this.AttachToAnchor(ChamInput.AnchorHit);
                                    break;
                                }
                                else
                                {
                                    this.autoAttach = true;
                                    this.autoAttachTo = ChamInput.AnchorHit;
                                    this.LaunchTongue(ChamInput.AnchorPosition);
                                }
                            }
                        }
                    }
                }
                this.CheckLaunchedTongue();
                this.cameraFollowing.CalculateViewPositionStationary(false);
            }
            break;
        // Pinned to the cannon anchor. While the pointer is held and the camera is not fully
        // zoomed out, the cannon turns toward the pointer and the trajectory dots are shown and
        // refreshed; letting go hides them. The launch itself happens in the release step through
        // Launch.
        case State.AWAIT_LAUNCH:
            updatePosition = this.launchAnchor.transform.position;
            updatePosition.z = this.transform.position.z;
            this.rigidbody.velocity = Vector3.zero;
            this.cameraFollowing.CalculateViewPositionStationary(false);
            if (ChamInput.MouseDown && !this.cameraFollowing.ZoomedToMax)
            {
                Vector3 launchAngles = this.launchAnchor.transform.eulerAngles;
                launchAngles.z = MathUtils.AbsoluteAngleBetween(Vector3.up, ChamInput.MousePosition - this.launchAnchor.transform.position);
                this.launchAnchor.transform.eulerAngles = launchAngles;
                if (!this.dotsVisible)
                {
                    for(int i = 0; i < this.trailDots.Length; i++)
                    {
                        this.trailDots[i].gameObject.active = true;
                    }
                    this.dotsVisible = true;
                }
                this.UpdateTrail();
            }
            else if (this.dotsVisible)
            {
                for(int i = 0; i < this.trailDots.Length; i++)
                {
                    this.trailDots[i].gameObject.active = false;
                }
                this.dotsVisible = false;
            }
            break;
        case State.DEAD:
            break;
        // Walking along a wall or ceiling at 300 units per second toward walkTarget, with the
        // cursor bobbing off the surface; a new release stops, shoots or re-targets the walk.
        case State.WALK_WALL:
            this.walkCursor.transform.position = this.walkCursorTarget + this.wallWalkUpDir * Mathf.Abs(Mathf.Cos(Time.time * 6.28f) * 20f);
            updatePosition = this.transform.position + this.walkDirection * Time.deltaTime * WALK_SPEED;
            float distTemp;
            
            // Progress is measured on y for side walls and on x under a ceiling (up = down); the
            // sign of distTemp flips once a step passes walkTarget.
            if(this.UpDirection != Vector3.down)
            {
                distTemp = this.walkTarget.y - updatePosition.y;
            }
            else
            {
                distTemp = this.walkTarget.x - updatePosition.x;
            }
            
            if (ChamInput.MouseReleased && !HudManager.MenuActive && !this.cameraFollowing.ZoomedToMax)
            {
                if (ChamInput.CurrentAction == ChamInput.Action.NO_ACTION || ChamInput.CurrentAction == ChamInput.Action.CANT_SHOOT)
                {
                    this.walkCursor.active = false;
                    this.Stationary(this.UpDirection);
                }
                else if (ChamInput.CurrentAction == ChamInput.Action.ATTACH_TO_TENTACLE_OBJECT || (ChamInput.AnchorHit && ChamInput.AnchorHit.JustTouched) || ChamInput.PaintHit && ChamInput.PaintHit.JustTouched)
                {
                    if((!this.launched && !this.eatingBug))
                    {
                        this.Stationary(this.UpDirection);
                        this.paintHit = ChamInput.PaintHit;
                        this.autoAttachTo = null;
                        this.walkCursor.active = false;
                        this.LaunchTongue(ChamInput.AnchorPosition);
                        break;
                    }
                }
                else
                {
                    this.WallWalk();
                }
            }
            else
            {
                // Arrival: the step overshot walkTarget along the walking axis, so snap onto it
                // and stand. For example walking up toward y = 200, a step reaching y = 203 gives
                // distTemp = -3 with walkDirection.y > 0.
                if(((distTemp < 0 && walkDirection.y > 0) || (distTemp > 0 && walkDirection.y < 0)) && this.UpDirection != Vector3.down)
                {
                    updatePosition = this.walkTarget;
                    this.walkCursor.active = false;
                    this.Stationary(this.UpDirection);
                }
                else if((distTemp < 0 && walkDirection.x > 0) || (distTemp > 0 && walkDirection.x < 0))
                {
                    updatePosition = this.walkTarget;
                    this.walkCursor.active = false;
                    this.Stationary(this.UpDirection);
                }
                else if (Physics.Raycast(this.transform.position, this.walkDirection, out collisionInfo, 35f, 1 << 8))
                {
                    if(this.sittingOn.transform.position.z >= collisionInfo.collider.transform.position.z)
                    {
                        updatePosition = this.transform.position;
                        this.walkCursor.active = false;
                        this.Stationary(this.UpDirection);
                    }
                }
            }
            
            this.cameraFollowing.CalculateViewPositionStationary(false);
            // Checked after the input handling, so a wall whose moss has lapsed drops the
            // chameleon even in the frame it re-targets.
            if(!this.InMoss(this.UpDirection))
            {
                this.walkCursor.active = false;
                this.chamSprite.PlayAnim("Fall");
                this.iState = State.FALL;
                this.grounded = false;
                this.sittingOn = null;
                print("FALLING");
            }
            break;
        // Floor walking: a bug in range ends the walk first; otherwise the same movement, input
        // and arrival rules as WALK_WALL, along x only.
        case State.WALK:
            this.walkCursor.transform.position = this.walkCursorTarget + Vector3.up * Mathf.Abs(Mathf.Cos(Time.time * 6.28f) * 20f);
            if (this.CheckForBug())
            {
                this.walkCursor.active = false;
                this.Stationary(Vector3.up);
            }
            else
            {
                updatePosition = this.transform.position + walkDirection * Time.deltaTime * WALK_SPEED;
                distTemp = this.walkTarget.x - updatePosition.x;
                
                if (ChamInput.MouseReleased && !HudManager.MenuActive && !this.cameraFollowing.ZoomedToMax)
                {
                    if (ChamInput.CurrentAction == ChamInput.Action.NO_ACTION || ChamInput.CurrentAction == ChamInput.Action.CANT_SHOOT)
                    {
                        this.walkCursor.active = false;
                        this.Stationary(Vector3.up);
                    }
                    else if (ChamInput.CurrentAction == ChamInput.Action.ATTACH_TO_TENTACLE_OBJECT || (ChamInput.AnchorHit && ChamInput.AnchorHit.JustTouched) || ChamInput.PaintHit && ChamInput.PaintHit.JustTouched)
                    {
                        if((!this.launched && !this.eatingBug))
                        {
                            this.Stationary(Vector3.up);
                            this.paintHit = ChamInput.PaintHit;
                            this.autoAttachTo = null;
                            this.walkCursor.active = false;
                            this.LaunchTongue(ChamInput.AnchorPosition);
                            break;
                        }
                    }
                    else
                    {
                        this.Walk();
                    }
                }
                else if((distTemp < 0 && walkDirection.x > 0) || (distTemp > 0 && walkDirection.x < 0))
                {
                    updatePosition = this.walkTarget;
                    this.walkCursor.active = false;
                    this.Stationary(Vector3.up);
                }
                else if (Physics.Raycast(this.transform.position, this.walkDirection, out collisionInfo, 35f, 1 << 8))
                {
                    // On a floor an obstacle ahead stops the walk when the floor lacks moss, or
                    // when the floor's z is strictly greater than the obstacle's.
                    if (!this.InMoss(this.UpDirection) || this.sittingOn.transform.position.z > collisionInfo.collider.transform.position.z)
                    {
                        updatePosition = this.transform.position;
                        this.walkCursor.active = false;
                        this.Stationary(Vector3.up);
                    }
                }
                
                this.cameraFollowing.CalculateViewPositionStationary(false);
            }
            break;
        // Reels the caught Eatable toward the tongue base and keeps anchor on it so LateUpdate
        // draws the tongue there; within 50 units a BugSpawn is eaten and a Paint recolors the
        // chameleon.
        case State.CATCH_BUG:
            if(this.caughtBug != null)
            {
                this.caughtBug.Pull(this.tongueTransform.position);
                this.anchor = this.caughtBug.transform.position;
                if(Vector3.Distance(this.tongueTransform.position, this.caughtBug.transform.position) < Swing.MIN_ROLL_SPEED)
                {
                    if(this.caughtBug as BugSpawn)
                    {
                        this.EatBug();
                        Destroy(this.caughtBug.gameObject);
                        this.caughtBug = null;
                    }
                    else if(this.caughtBug as Paint)
                    {
                        // Paint pickup: lowers the shared Paint.numPaint count, takes the paint's
                        // color, destroys it and returns to STATIONARY while Munchin plays;
                        // StopMunching goes back to Idle one second later.
                        Paint.numPaint--;
                        this.chamScript.SetColor((this.caughtBug as Paint).PaintColor);
                        AudioManager.Play(AudioManager.SFX.PAINT_PICKUP);
                        Destroy(this.caughtBug.gameObject);
                        this.caughtBug = null;
                        this.ReleaseTongue();
                        this.audio.PlayOneShot(this.bugEat, 0.5f);
                        this.chamSprite.PlayAnim("Munchin");
                        Invoke("StopMunching", 1f);
                        this.iState = State.STATIONARY;
                    }
                }
            }
            break;
        // Standing on a surface. Off a floor, losing moss means falling; otherwise this case
        // settles rolls and hops, handles the bug approach, snaps the body onto sittingOn and
        // reads taps for shooting and walking.
        case State.STATIONARY:
            if(this.UpDirection != Vector3.up && !this.InMoss(this.UpDirection))
            {
                this.iState = State.FALL;
            }
            else
            {
                Vector3 velocity = this.rigidbody.velocity;
                if (this.eatingBug)
                {
                    velocity.y = 0f;
                    velocity.x = 0f;
                }
                
                // A rolling body that meets ground within 32.5 units sideways is put 32.5 units
                // short of the hit point, hops and plays Land.
                if(this.rigidbody.velocity.x != 0)
                {
                    if(Physics.Raycast(this.transform.position, Vector3.right*(this.rigidbody.velocity.x < 0 ? -1 : 1), out collisionInfo, 32.5f, 1 << 8))
                    {
                        GroundRect groundRect = collisionInfo.collider.GetComponent<GroundRect>();
                        if(groundRect)
                        {
                            AudioManager.Play(this.audio, AudioManager.SFX.GROND_PLOF);
                            updatePosition.x = collisionInfo.point.x + (this.rigidbody.velocity.x > 0 ? -1 : 1)*32.5f;
                            this.PlayHop();
                            this.chamSprite.PlayAnim("Land");
                            velocity.x = 0f;
                            this.shouldCheckForBug = true;
                        }
                    }
                }
                
                // goingToEatBug, set by CheckForBug, waits for animation index 0, then faces the
                // bug, plays Curious and schedules ShootForBug 0.35 s later.
                if(this.chamSprite.CurAnimIndex == 0 && this.goingToEatBug)
                {
                    AudioManager.Play(this.voice, AudioManager.SFX.VOICE_CURIOUS, 0.25f);
                    Vector3 angles = this.chamSprite.transform.localRotation.eulerAngles;
                    if(this.bug.transform.position.x < this.transform.position.x)
                    {
                        angles.y = 180;
                    }
                    else
                    {
                        angles.y = 0f;
                    }
                    this.chamSprite.transform.localRotation = Quaternion.Euler(angles);
                    this.chamSprite.PlayAnim("Curious");
                    Invoke("ShootForBug", 0.35f);
                }
                
                // While animation index 12 plays, the roll ends with a hop at either end of
                // sittingOn (within 25 units of localScaleX·50 from its centre) or below 50
                // units/s; otherwise speed is bled toward zero without crossing it.
                if(this.chamSprite.IsAnimating() && this.chamSprite.CurAnimIndex == 12)
                {
                    float xPosLeft = this.sittingOn.transform.position.x - this.sittingOn.localScaleX*Swing.MIN_ROLL_SPEED;
                    float xPosRight = this.sittingOn.transform.position.x + this.sittingOn.localScaleX*Swing.MIN_ROLL_SPEED;
                    if(this.transform.position.x < xPosLeft + 25f && velocity.x < 0)
                    {
                        this.PlayHop();
                        this.chamSprite.PlayAnim("Land");
                        velocity.x = 0f;
                        this.shouldCheckForBug = true;
                    }
                    else if(this.transform.position.x > xPosRight - 25f && velocity.x > 0)
                    {
                        this.PlayHop();
                        this.chamSprite.PlayAnim("Land");
                        velocity.x = 0f;
                        this.shouldCheckForBug = true;
                    }
                    else if(Mathf.Abs(velocity.x) < Swing.MIN_ROLL_SPEED)
                    {
                        this.PlayHop();
                        this.chamSprite.PlayAnim("Land");
                        velocity.x = 0f;
                        this.shouldCheckForBug = true;
                    }
                    else
                    {
                        // For example 300 units/s at 1/60 s per frame loses about 8.3 each frame
                        // and reaches the 50 cutoff after half a second.
                        velocity.x = velocity.x > 0 ? Mathf.Clamp(velocity.x - Time.deltaTime * Swing.ROLL_SPEED_DECREASE, 0f, velocity.x) : Mathf.Clamp(velocity.x + Time.deltaTime * Swing.ROLL_SPEED_DECREASE, velocity.x, 0f);
                    }
                }
                else if(!this.chamSprite.IsAnimating() && this.chamSprite.CurAnimIndex == 12 && Mathf.Abs(velocity.x) > Swing.MIN_ROLL_SPEED)
                {
                    velocity.y = 0;
                    updatePosition.y = this.sittingOn.transform.position.y + this.sittingOn.localScaleY*Swing.MIN_ROLL_SPEED + 30f;
                    this.chamSprite.PlayAnim("Roll");
                }
                else if(Mathf.Abs(velocity.x) <= Swing.MIN_ROLL_SPEED && this.chamSprite.CurAnimIndex == 12)
                {
                    this.PlayHop();
                    this.chamSprite.PlayAnim("Land");
                    velocity.x = 0f;
                    this.shouldCheckForBug = true;
                }
                else if(this.shouldCheckForBug && this.chamSprite.CurAnimIndex == 0)
                {
                    this.shouldCheckForBug = false;
                    if(this.wallWalkUpDir == Vector3.up)
                    {
                        this.CheckForBug();
                        updatePosition.y = this.sittingOn.transform.position.y + this.sittingOn.localScaleY*Swing.MIN_ROLL_SPEED + 30f;
                        velocity.y = 0;
                    }
                    else if(this.wallWalkUpDir == Vector3.right)
                    {
                        updatePosition.x = this.sittingOn.transform.position.x + this.sittingOn.localScaleX*Swing.MIN_ROLL_SPEED + 30f;
                        velocity.x = 0;
                    }
                    else if(this.wallWalkUpDir == Vector3.left)
                    {
                        updatePosition.x = this.sittingOn.transform.position.x - this.sittingOn.localScaleX*Swing.MIN_ROLL_SPEED - 30f;
                        velocity.x = 0;
                    }
                    else
                    {
                        updatePosition.y = this.sittingOn.transform.position.y - this.sittingOn.localScaleY*Swing.MIN_ROLL_SPEED - 45f;
                        velocity.y = 0f;
                    }
                }
                // Away from a floor no vertical speed is kept.
                if (this.wallWalkUpDir != Vector3.up)
                {
                    velocity.y = 0f;
                }
                velocity.z = 0f;
                this.rigidbody.velocity = velocity;
                this.rigidbody.angularVelocity = Vector3.zero;
                
                // Taps are acted on only with no tongue out, no bug being eaten, no menu, the
                // camera not fully zoomed out and animation index 0, 2 or 6; a walk tap outside
                // those conditions is kept in storeWalk instead.
                if (ChamInput.MouseReleased && !this.launched && !this.eatingBug && !HudManager.MenuActive && (this.chamSprite.CurAnimIndex == 0 || this.chamSprite.CurAnimIndex == 2 || this.chamSprite.CurAnimIndex == 6) && !this.cameraFollowing.ZoomedToMax)
                {
                    if (ChamInput.CurrentAction == ChamInput.Action.ATTACH_TO_TENTACLE_OBJECT || (ChamInput.AnchorHit && ChamInput.AnchorHit.JustTouched) || ChamInput.PaintHit && ChamInput.PaintHit.JustTouched)
                    {
                        if(ChamInput.PaintHit)
                        {
                            this.paintHit = ChamInput.PaintHit;
                            this.autoAttachTo = null;
                        }
                        else
                        {
                            this.anchorType = ChamInput.AnchorHit.type;
                            this.anchorToAttachTo = ChamInput.AnchorHit;
                            // Anchors within 105 units are attached at once; farther anchors, and
                            // paint, go through LaunchTongue.
                            if(Vector3.Distance(ChamInput.AnchorHit.transform.position, this.tongueTransform.position) < 105f)
                            {
                                this.AttachToAnchor(this.anchorToAttachTo);
                                break;
                            }
                        }
                        this.LaunchTongue(ChamInput.AnchorPosition);
                    }
                    else if(ChamInput.CurrentAction == ChamInput.Action.WALK)
                    {
                        if(this.UpDirection == Vector3.up)
                        {
                            this.Walk();
                        }
                        else
                        {
                            this.WallWalk();
                        }
                    }
                }
                else if(ChamInput.MouseReleased && ChamInput.CurrentAction == ChamInput.Action.WALK)
                {
                    this.storeWalk = true;
                    this.ShowWalkCursor();
                }
                if(this.storeWalk)
                {
                    this.walkCursor.transform.position = this.walkCursorTarget + this.UpDirection * Mathf.Abs(Mathf.Cos(Time.time * 6.28f) * 20f);
                }
                if(this.storeWalk && !this.launched && !this.eatingBug && !HudManager.MenuActive && (this.chamSprite.CurAnimIndex == 0 || this.chamSprite.CurAnimIndex == 2 || this.chamSprite.CurAnimIndex == 6) && !this.cameraFollowing.ZoomedToMax)
                {
                    if(this.UpDirection == Vector3.up)
                    {
                        this.Walk();
                    }
                    else
                    {
                        this.WallWalk();
                    }
                    this.storeWalk = false;
                }
                
                // Snaps the body to sittingOn: on a floor it only lifts a body that sank below the
                // surface, while walls and ceilings pin the body every frame.
                if(this.wallWalkUpDir == Vector3.up && this.sittingOn)
                {
                    if(updatePosition.y < this.sittingOn.transform.position.y + this.sittingOn.localScaleY*Swing.MIN_ROLL_SPEED + 30f)
                    {
                        this.grounded = true;
                        updatePosition.y = this.sittingOn.transform.position.y + this.sittingOn.localScaleY*Swing.MIN_ROLL_SPEED + 30f;
                        velocity.y = 0;
                        this.rigidbody.velocity = velocity;
                    }
                }
                else if (this.wallWalkUpDir == Vector3.right && this.sittingOn)
                {
                    this.grounded = true;
                    updatePosition.x = this.sittingOn.transform.position.x + this.sittingOn.localScaleX*Swing.MIN_ROLL_SPEED + 30f;
                    velocity.x = 0f;
                    this.rigidbody.velocity = velocity;
                }
                else if (this.wallWalkUpDir == Vector3.left && this.sittingOn)
                {
                    this.grounded = true;
                    updatePosition.x = this.sittingOn.transform.position.x - this.sittingOn.localScaleX*Swing.MIN_ROLL_SPEED - 30f;
                    velocity.x = 0f;
                    this.rigidbody.velocity = velocity;
                }
                else if (this.sittingOn)
                {
                    this.grounded = true;
                    updatePosition.y = this.sittingOn.transform.position.y - this.sittingOn.localScaleY*Swing.MIN_ROLL_SPEED - 45f;
                    velocity.y = 0f;
                    this.rigidbody.velocity = velocity;
                }
                
                // Horizontal drift under 10 units/s is removed unless rolling, and any drift stops
                // while a tongue is out.
                if((Mathf.Abs(velocity.x) < 10f && this.chamSprite.CurAnimIndex != 12) || this.launched)
                {
                    velocity.x = 0f;
                    this.rigidbody.velocity = velocity;
                }
                
                // Idle (index 0) or a shot winding up also pins horizontal speed; the final
                // velocity is written back just below.
                if(this.chamSprite.CurAnimIndex == 0 || this.shotTongue)
                {
                    velocity.x = 0f;
                }
                
                this.rigidbody.velocity = velocity;
                this.CheckLaunchedTongue();
                this.cameraFollowing.CalculateViewPositionStationary(false);
            }
            break;
        // Scripted pull toward anchor along SideLatch, with the sprite facing the anchor.
        case State.ZIPTO:
            this.LookAtAnchor();
			
            // A non-flesh-eating flower spins at 2000·t degrees per second, so 1000° per second
            // halfway through.
            if(!this.stuckTo.FleshEating)
            {
                this.flowerHit.transform.Rotate(0f, 0f, this.t * 2000f * Time.deltaTime);
            }
			
            // t advances 4 per second for flesh-eaters and LEFT/RIGHT (a 0.25 s zip) and 1.5 per
            // second for UP/DOWN (about 0.67 s).
            if(this.stuckTo.FleshEating)
            {
                this.t += Time.deltaTime * 4;
            }
            else
            {
                switch(this.groundNormal)
                {
                    case GroundNormal.DOWN:
                    case GroundNormal.UP:
                        this.t += Time.deltaTime * 1.5f;
                        break;
                    case GroundNormal.LEFT:
                    case GroundNormal.RIGHT:
                        this.t += Time.deltaTime * 4;
                        break;
                }
            }
            // At t = 1 the body is placed at the end point with speed along SideLatchDerivative:
            // flesh-eaters kill (850·0.875 ≈ 744), DOWN swings (750·0.875 ≈ 656), UP lets go and
            // falls, LEFT/RIGHT await launch. stuckTo then gets the final velocity through Hit,
            // unless a release already cleared it.
            if(this.t >= 1f)
            {
                this.t = 0f;
                if(this.stuckTo.FleshEating)
                {
                    AudioManager.Play(AudioManager.SFX.WORM_VREET);
                    this.stuckTo.EatChameleon();
                    // The body is offset so the tongue base, not the body origin, ends on the end
                    // point.
                    updatePosition = SideLatch(1f) - (this.transform.position - this.tongueTransform.position);
                    this.rigidbody.velocity = SideLatchDerivative(1f).normalized*850f*0.875f;
                    this.chamSprite.gameObject.SetActiveRecursively(false);
                    this.tongue.Hide();
                    this.Die();
                }
                else
                {
                    switch(this.groundNormal)
                    {
                    case GroundNormal.DOWN:
                        this.iState = State.SWING;
                        this.tongue.ShouldSlack = true;
                        updatePosition = SideLatch(1f) - (this.transform.position - this.tongueTransform.position);
                        this.rigidbody.velocity = SideLatchDerivative(1f).normalized*750f*0.875f;
                        this.ropeScript.Enable((Vector3) this.anchor);
                        break;
                    case GroundNormal.UP:
                        updatePosition = SideLatch(1f) - (this.transform.position - this.tongueTransform.position);
                        this.rigidbody.velocity = SideLatchDerivative(1f).normalized*750f*0.875f;
                        this.ReleaseTongue();
                        this.iState = State.FALL;
                        break;
                    case GroundNormal.LEFT:
                    case GroundNormal.RIGHT:
                        updatePosition = SideLatch(1f) - (this.transform.position - this.tongueTransform.position);
                        this.rigidbody.velocity = SideLatchDerivative(1f).normalized*850f*0.875f;
                        this.AwaitLaunch(this.stuckTo);
                        break;
                    }
                }
                if(this.stuckTo)
                {
                    this.stuckTo.Hit(this.rigidbody.velocity);
                }
            }
            else
            {
                // The subtracted offset blends from (tongue − body) at t = 0 to (body − tongue) at
                // t = 1; at t = 0.5 it is zero, so the body sits on SideLatch(0.5), a quarter of
                // the way from launchPosition to anchor.
                updatePosition = SideLatch(this.t) - Vector3.Lerp(this.tongueTransform.position - this.transform.position, this.transform.position - this.tongueTransform.position, this.t);
            }
            break;
        // Follows the moving flower: anchor and the rope anchor are refreshed from stuckTo each
        // frame, the camera frames the swing, and flesh-eaters reel the rope in to their
        // RopeDistance.
        case State.SWING:
            this.anchor = this.stuckTo.FlowerPos;
            this.ropeScript.anchor = (Vector3) this.anchor - this.stuckTo.Offset;
            this.cameraFollowing.CalculateViewPositionSwinging((Vector3) this.anchor, Swing.RADIUS, this.stuckTo.type);
            if(this.stuckTo.FleshEating)
            {
                this.ropeScript.ShrinkTo(this.stuckTo.RopeDistance);
            }
            // Slack power falls from 50 at the anchor to 12.5 at 160 units; Mathf.Lerp clamps, so
            // it stays 12.5 beyond that.
            this.tongue.slackPower = Mathf.Lerp(50f, 12.5f, Vector3.Distance(updatePosition, (Vector3) this.anchor)/Swing.RADIUS);
            // One whoosh per fast pass: above 600 units/s while the anchor lies within 45° of
            // straight above the body; the latch clears when speed drops or the angle leaves 45°.
            if(!this.whooshed && this.rigidbody.velocity.magnitude > 600f && Mathf.Abs(MathUtils.AbsoluteAngleBetween(Vector3.up, (((Vector3) this.anchor) - this.transform.position).normalized)) < 45f)
            {
                this.whooshed = true;
                this.PlayWhoosh();
            }
            else if(this.whooshed && this.rigidbody.velocity.magnitude < Swing.ROLL_SPEED_DECREASE || Mathf.Abs(MathUtils.AbsoluteAngleBetween(Vector3.up, (((Vector3) this.anchor) - this.transform.position).normalized)) > 45f)
            {
                this.whooshed = false;
            }
            // Ground within 32.5 units in the direction of horizontal travel stops x motion; a
            // mossy face stands the chameleon on it, and PLUIS/HELICOPTER anchors give up after
            // 0.5 s of pressing.
            if(Physics.Raycast(this.transform.position, Vector3.right*(this.rigidbody.velocity.x < 0 ? -1 : 1), out this.collisionInfo, 32.5f, 1 << 8))
            {
                GroundRect groundRect = this.collisionInfo.collider.GetComponent<GroundRect>();
                if(groundRect)
                {
                    if(Mathf.Abs(this.rigidbody.velocity.x) > 1f && this.stuckTo.moveSideWays < 0)
                    {
                        // The dust puff and thud play only when the anchor's moveSideWays is
                        // negative.
                        Object.Destroy(Object.Instantiate(this.DustParticle, this.collisionInfo.point - this.transform.forward*Swing.MIN_ROLL_SPEED, Quaternion.Euler(0f, this.collisionInfo.normal.x > 0 ? 90 : -90, 0f)), 1f);
                        AudioManager.Play(this.audio, AudioManager.SFX.GROND_PLOF);
                    }
                    Vector3 velocity = this.rigidbody.velocity;
                    velocity.x = 0f;
                    this.rigidbody.velocity = velocity;
                    if(this.InMoss(this.collisionInfo.normal))
                    {
                        this.ropeScript.Disable();
                        this.ReleaseTongue();
                        this.sittingOn = groundRect;
                        this.Stationary(this.collisionInfo.normal);
                    }
                    else if(this.stuckTo.type == AnchorPoint.AnchorType.PLUIS || this.stuckTo.type == AnchorPoint.AnchorType.HELICOPTER)
                    {
                        // A flesh-eating mover stops and holds the chameleon 32.5 units off the
                        // wall instead of letting go.
                        if((this.collisionTimer += Time.deltaTime) > 0.5f)
                        {
                            if(this.stuckTo.FleshEating)
                            {
                                this.stuckTo.StopMovingSideways();
                                updatePosition = this.collisionInfo.point + this.collisionInfo.normal*32.5f;
                            }
                            else
                            {
                                this.ropeScript.Disable();
                                this.ReleaseTongue();
                                this.iState = State.FALL;
                            }
                            break;
                        }
                    }
                }
            }
            else if(Physics.Raycast(this.transform.position, Vector3.up*(this.rigidbody.velocity.y < 0 ? -1 : 1), out this.collisionInfo, 32.5f, 1 << 8))
            {
                GroundRect groundRect = this.collisionInfo.collider.GetComponent<GroundRect>();
                if(groundRect && this.InMoss(this.collisionInfo.normal))
                {
                    this.ropeScript.Disable();
                    this.ReleaseTongue();
                    this.sittingOn = groundRect;
                    this.Stationary(this.collisionInfo.normal);
                }
            }
            else if(this.stuckTo.type == AnchorPoint.AnchorType.PLUIS || this.stuckTo.type == AnchorPoint.AnchorType.HELICOPTER)
            {
                if((this.collisionTimer += Time.deltaTime) > 0.5f && Physics.Raycast(this.transform.position + Vector3.up, -Vector3.up, out this.collisionInfo, 32.5f, 1 << 8))
                {
                    this.ropeScript.Disable();
                    this.ReleaseTongue();
                    this.iState = State.FALL;
                    break;
                }
            }
            this.LookAtAnchor();
            break;
        // Airborne: tracks fall and air time, accepts anchor taps like the funnel states, lets
        // CheckLaunchedTongue search, then tests for a floor below, a mossy ceiling above and
        // walls to the side.
        case State.FALL:
            this.grounded = false;
            this.fallTimer += Time.deltaTime;
            
            if (this.airTime)
            {
                this.airTimer += Time.deltaTime;
            }
            
            // yelled is a latch set after a second of falling faster than 500 units/s and cleared
            // on landing or attaching.
            if(!this.yelled)
            {
                if(this.rigidbody.velocity.y < -500 && this.fallTimer > 1f)
                {
                    this.yelled = true;
                }
            }
            
            if (ChamInput.MouseReleased)
            {
                if (ChamInput.CurrentAction == ChamInput.Action.ATTACH_TO_TENTACLE_OBJECT || (ChamInput.AnchorHit && ChamInput.AnchorHit.JustTouched))
                {
                    if(!this.launched && !this.eatingBug && !HudManager.MenuActive)
                    {
                        if (ChamInput.AnchorHit)
                        {
                            if (Vector3.Distance(ChamInput.AnchorHit.transform.position, this.tongueTransform.position) < 105f)
                            {
                                this.AttachToAnchor(ChamInput.AnchorHit);
                                break;
                            }
                            else
                            {
                                this.autoAttach = true;
                                this.autoAttachTo = ChamInput.AnchorHit;
                                this.LaunchTongue(ChamInput.AnchorPosition);
                            }
                        }
                    }
                }
            }
            this.CheckLaunchedTongue();
            // Landing needs downward motion and no tongue out; the ray starts 32.5 above the body
            // and reaches 65 down, so it finds floors within 32.5 units below.
            if(this.rigidbody.velocity.y < 0f && !this.launched)
            {
                if(Physics.Raycast(this.transform.position + Vector3.up*32.5f, -Vector3.up, out this.collisionInfo, 65f, 1 << 8))
                {
                    GroundRect groundRect = this.collisionInfo.collider.GetComponent<GroundRect>();
                    if(groundRect)
                    {
                        this.fallTimer = 0f;
                        this.yelled = false;
                        this.sittingOn = groundRect;
                        // Volume grows with impact speed: -500 units/s plays at 0.5, -1000 or
                        // faster at full volume.
                        AudioManager.Play(this.audio, AudioManager.SFX.GROND_PLOF, Mathf.Clamp01(-this.rigidbody.velocity.y/1000f));
                        this.Stationary(Vector3.up);
                        break;
                    }
                }
            }
            else if(this.rigidbody.velocity.y > 0f && !this.launched && this.InMoss(-Vector3.up) && Physics.Raycast(this.transform.position - Vector3.up*32.5f, Vector3.up, out this.collisionInfo, 65f, 1 << 8))
            {
                GroundRect groundRect = this.collisionInfo.collider.GetComponent<GroundRect>();
                if(groundRect)
                {
                    this.fallTimer = 0f;
                    this.yelled = false;
                    this.sittingOn = groundRect;
                    AudioManager.Play(this.audio, AudioManager.SFX.GROND_PLOF, Mathf.Clamp01(this.rigidbody.velocity.y/1000f));
                    this.Stationary(-Vector3.up);
                    break;
                }
            }
            // The side ray starts 32.5 units behind the body so a wall already being touched is
            // still found within 65. Moving right into moss facing left, or left into moss facing
            // right, sticks; any other wall just stops horizontal motion.
            if(this.rigidbody.velocity.x != 0f)
            {
                if(Physics.Raycast(this.transform.position + Vector3.right*(this.rigidbody.velocity.x < 0 ? 32.5f : -32.5f), Vector3.right*(this.rigidbody.velocity.x < 0 ? -1 : 1), out this.collisionInfo, 65f, 1 << 8))
                {
                    GroundRect groundRect = this.collisionInfo.collider.GetComponent<GroundRect>();
                    if(groundRect)
                    {
                        if(Mathf.Abs(this.rigidbody.velocity.x) > 1f)
                        {
                            Object.Destroy(Object.Instantiate(this.DustParticle, this.collisionInfo.point - this.transform.forward*Swing.MIN_ROLL_SPEED, Quaternion.Euler(0f, this.collisionInfo.normal.x > 0 ? 90 : -90, 0f)), 2f);
                            AudioManager.Play(this.audio, AudioManager.SFX.GROND_PLOF);
                        }
                        Vector3 velocity = this.rigidbody.velocity;
                        if(this.InMoss(Vector3.left) && velocity.x > 0)
                        {
                            this.sittingOn = groundRect;
                            this.Stationary(Vector3.left);
                            break;
                        }
                        else if(this.InMoss(Vector3.right) && velocity.x < 0)
                        {
                            this.sittingOn = groundRect;
                            this.Stationary(Vector3.right);
                            break;
                        }
                        else
                        {
                            this.chamSprite.PlayAnim("Fall");
                            velocity.x = 0f;
                            this.rigidbody.velocity = velocity;
                        }
                    }
                }
            }
            // Near the top of an arc (both speeds under 150) with no tongue out, switch to Fall
            // unless animation index 8 plays.
            if(Mathf.Abs(this.rigidbody.velocity.y) < 150)
            {
                if(Mathf.Abs(this.rigidbody.velocity.x) < 150 && !this.tongue.isVisible && this.chamSprite.CurAnimIndex != 8)
                {
                    this.chamSprite.PlayAnim("Fall");
                }
            }
            // Faster than 100 units/s the camera follows as falling; slower, it frames as if
            // stationary.
            if(this.rigidbody.velocity.magnitude > 100)
            {
                this.cameraFollowing.CalculateViewPositionFalling(this.transform.position);
            }
            else
            {
                this.cameraFollowing.CalculateViewPositionStationary(true);
            }
            
            break;
        }
        // Counts only while attached; AttachToAnchor resets it.
        if(this.stuckTo)
        {
            this.stuckTimer += Time.deltaTime;
        }
        // Release step, run after every state: a released touch while something is held lets go,
        // unless dead, standing, fully zoomed out, eating, or within 0.5 s of attaching when the
        // same anchor was tapped again.
        if (this.iState != State.DEAD  && this.anchor != null && ChamInput.MouseReleased && (!this.cameraFollowing.ZoomedToMax && this.iState != State.STATIONARY) && !this.eatingBug && (this.stuckTimer > 0.5f || this.stuckTo != ChamInput.AnchorHit))
        {
            // Flesh-eaters let go only for a tentacle-target tap on an anchor, never once
            // eatingChameleon is set; a CANT_SHOOT tap counts only on a freshly touched anchor.
            if((!HudManager.MenuActive && this.stuckTo) && (!this.stuckTo.FleshEating || ((ChamInput.CurrentAction == ChamInput.Action.ATTACH_TO_TENTACLE_OBJECT) && ChamInput.AnchorHit)) && !this.stuckTo.eatingChameleon)
            {
                if(((ChamInput.AnchorHit && ChamInput.AnchorHit.JustTouched) || (ChamInput.CurrentAction != ChamInput.Action.CANT_SHOOT)))
                {
                    this.chamSprite.transform.rotation = Quaternion.identity;
                    this.chamSprite.PlayAnim("Fall");
                    switch(this.iState)
                    {
                    // Leaving mid-zip takes a velocity from the zip curve at t; above 562.5 it
                    // becomes exactly 750·0.75 = 562.5 in the same direction.
                    case State.ZIPTO:
                        if(this.groundNormal == GroundNormal.DOWN || this.groundNormal == GroundNormal.UP)
                        {
                            this.rigidbody.velocity = this.ZipToPart1DerivativeVer2(this.t) * 1f;
                        }
                        else
                        {
                            this.rigidbody.velocity = this.SideLatchDerivative(this.t);
                        }
                        if(this.rigidbody.velocity.magnitude > 562.5f)
                        {
                            this.rigidbody.velocity = this.rigidbody.velocity.normalized*750f*SPEED_MULTIPLIER;
                        }
                        break;
                    // SWING keeps the rope's velocity and stops RopeSim.
                    case State.SWING:
                        this.rigidbody.velocity = this.rigidbody.velocity.normalized*this.rigidbody.velocity.magnitude;
                        if(this.rigidbody.velocity.magnitude < 150f)
                        {
                            this.chamSprite.PlayAnim("Fall");
                        }
                        this.ropeScript.Disable();
                        break;
                    case State.CATCH_BUG:
                        this.Stationary(Vector3.up);
                        break;
                    // CATCH_BUG stands the chameleon back up, and AWAIT_LAUNCH launches into FALL,
                    // which the block below then handles like any airborne release.
                    case State.AWAIT_LAUNCH:
                        this.Launch();
                        break;
                    }
                    // Any airborne result becomes FALL; a different anchor tapped at the same time
                    // queues a chained air shot, directly when within 105 units, otherwise only
                    // when an ordered ray toward the tap reaches that anchor, same-colored, before
                    // a blocking layer.
                    if(this.iState != State.STATIONARY && this.iState != State.AWAIT_LAUNCH && this.iState != State.DEAD)
                    {
                        this.iState = State.FALL;
                        if(ChamInput.AnchorHit != this.stuckTo && ChamInput.AnchorHit != null)
                        {
                            // The ray's direction and length come from the raw pointer converted
                            // to world space at the tongue's depth.
                            Vector3 originalMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                            originalMousePos.z = this.tongueTransform.position.z;
                            
                            if(ChamInput.AnchorHit && Vector3.Distance(this.tongueTransform.position, ChamInput.AnchorHit.transform.position) <= 105f)
                            {
                                this.airShotNextFrame = true;
                                this.anchorPosition = ChamInput.AnchorHit.transform.position;
                                this.anchorType = ChamInput.AnchorHit.type;
                                this.tongue.SetLength(0f);
                                this.tongue.Show();
                                this.launchDir = this.anchorPosition - this.tongueTransform.position;
                            }
                            else
                            {
                                RaycastHit[] hits = this.RaycastOrdered(this.tongueTransform.position, (originalMousePos - this.tongueTransform.position).normalized, Vector3.Distance(this.tongueTransform.position, originalMousePos));
                                for (int i = 0; i < hits.Length; i++)
                                {
                                    AnchorPoint flowerPoint = hits[i].collider.GetComponent<AnchorPoint>();
                                    
                                    if (flowerPoint && this.chamScript.currentColor == flowerPoint.color)
                                    {
                                        if (ChamInput.AnchorHit == flowerPoint)
                                        {
                                            this.airShotNextFrame = true;
                                            this.anchorPosition = flowerPoint.transform.position;
                                            this.anchorType = flowerPoint.type;
                                            this.tongue.SetLength(0f);
                                            this.launchDir = this.anchorPosition - this.tongueTransform.position;
                                            break;
                                        }
                                    }
                                    
                                    // Layers 8, 10 and 12 end the search; an anchor behind them is
                                    // not chained to.
                                    if(hits[i].collider.gameObject.layer == 8 || hits[i].collider.gameObject.layer == 10 || hits[i].collider.gameObject.layer == 12)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Runs after the chained shot is queued, clearing anchor and stuckTo so the
                    // next frame can fire.
                    this.ReleaseTongue();
                }
            }
        }
        // Every state ends at the fixed depth z = -5.
        updatePosition.z = -5f;
        this.transform.position = updatePosition;
    }
    
    /// <summary>
    /// Picks one of four whoosh clips with equal odds; Random.Range with int bounds excludes the
    /// upper bound 4.
    /// </summary>
    private void PlayWhoosh()
    {
        int whooshSound = Random.Range(0, 4);
        switch (whooshSound)
        {
        case 0:
            AudioManager.Play(this.audio, AudioManager.SFX.WHOOSH_NORMAL, Swing.SPEED_MULTIPLIER, 0.1f, false);
            break;
        case 1:
            AudioManager.Play(this.audio, AudioManager.SFX.WHOOSH_PITCH, 0.5f, 0.1f, false);
            break;
        case 2:
            AudioManager.Play(this.audio, AudioManager.SFX.WHOOSH_PITCH_LONG, 4f, 0.1f, false);
            break;
        case 3:
            AudioManager.Play(this.audio, AudioManager.SFX.WHOOSH_PITCH_LOW, 1f, 0.1f, false);
            break;
        }
    }
    
    /// <summary>
    /// A landing hop voices about 35% of the time.
    /// </summary>
    private void PlayHop()
    {
        if (Random.value < 0.35f)
        {
            AudioManager.Play(this.voice, AudioManager.SFX.VOICE_HOPJE, 0.25f);
        }
    }
    
    /// <summary>
    /// Ends the level: stores the result, starts the munching sounds and opens the score screen one
    /// second later. The bite clip is only fetched while AudioManager is active, and Munch reuses
    /// it.
    /// </summary>
    private void EatBug()
    {
        this.ReleaseTongue();
        if (AudioManager.Active)
        {
            this.bugEat = AudioManager.GetClip(AudioManager.SFX.WORM_VREET);
            this.audio.pitch = 0.9f;
            this.audio.PlayOneShot(this.bugEat);
        }
        Invoke("Munch", 0.35f);
        this.chamSprite.PlayAnim("Munchin");
        Objective.StoreLevelResult();
        Invoke("NextLevel", 1f);
    }
    
    /// <summary>
    /// Replays the bite at higher pitch every 0.35 s; munchin counts calls, so from 0 it
    /// reschedules after the first and second call and stops at the third.
    /// </summary>
    private void Munch()
    {
        if (AudioManager.Active)
        {
            this.audio.pitch = 1.5f;
            this.audio.PlayOneShot(this.bugEat, 0.5f);
        }
        if ((this.munchin += 1) < 3)
        {
            Invoke("Munch", 0.35f);
        }
    }
    
    /// <summary>
    /// Returns to Idle only if animation index 6 is still playing, so anything started meanwhile is
    /// not cut off.
    /// </summary>
    private void StopMunching()
    {
        if (this.chamSprite.CurAnimIndex == 6)
        {
            this.chamSprite.PlayAnim("Idle");
            this.iState = State.STATIONARY;
        }
    }
    
    private void NextLevel()
    {
        HudManager.SetActiveMenu(HudManager.GameMenus.SCORE_SCREEN, typeof(ScoreScreen));
    }
    
    /// <summary>
    /// Detaches the tongue. With an anchor held it notifies it, counts its type toward the matching
    /// achievement value, faces the sprite along horizontal velocity and starts the air timer;
    /// without one, air timing stops.
    /// </summary>
    private void ReleaseTongue()
    {
        this.tongue.Unstick();
        if (this.stuckTo)
        {
            this.stuckTo.Departed();
            if (this.stuckTo.FleshEating)
            {
                if(Swing.taste == -1)
                {
                    Swing.taste = 0;
                }
                if(Swing.taste < 100)
                {
                    Swing.taste += 1;
                    Swing.tasteAchievementChanged = true;
                }
            }
            else if(this.stuckTo.type == AnchorPoint.AnchorType.LOTUS)
            {
                if(Swing.blossom == -1)
                {
                    Swing.blossom = 0;
                }
                if(Swing.blossom < 100)
                {
                    Swing.blossom += 1;
                    Swing.blossomAchievementChanged = true;
                }
            }
            else if(this.stuckTo.type == AnchorPoint.AnchorType.FLING)
			{
				if(Swing.fling == -1)
				{
					Swing.fling = 0;
				}
                if(Swing.fling < 100)
                {
                    Swing.fling += 1;
                    Swing.flingAchievementChanged = true;
                }
			}
            
            Vector3 angles = this.chamSprite.transform.localRotation.eulerAngles;
            if(this.rigidbody.velocity.x < 0)
            {
                angles.y = 180;
            }
            else
            {
                angles.y = 0f;
            }
            this.chamSprite.transform.localRotation = Quaternion.Euler(angles);
            this.airTimer = 0f;
            this.airTime = true;
        }
        else
        {
            this.airTime = false;
        }
        this.anchor = null;
        this.launched = false;
        this.checkDist = 0f;
        this.anchor = null;
        // A random cheer half the time above 600 units/s.
        if (this.rigidbody.velocity.magnitude > 600f && Random.value < 0.5f)
        {
            AudioManager.Play(this.voice, AudioManager.SFX.VOICE_WOW_PITCH, 0.25f, 0.1f, true);
        }
        // Leaving any non-FLING anchor above 450 units/s sets the speed to exactly 600 in the same
        // direction: 800 drops to 600 and 500 rises to 600.
        if (this.rigidbody.velocity.magnitude > 450f && this.stuckTo && this.stuckTo.type != AnchorPoint.AnchorType.FLING)
        {
            this.rigidbody.velocity = this.rigidbody.velocity.normalized * 600f;
        }
        this.stuckTo = null;
        this.rigidbody.drag = 0f;
    }
    
    /// <summary>
    /// Aims at target and shoots only when allowed: on a surface the aim must point away from it
    /// (positive along wallWalkUpDir), while falling, in funnels or going for a bug any direction
    /// works. Otherwise only launchDir changes.
    /// </summary>
    private void LaunchTongue(Vector3 target)
    {
        this.anchorPosition = target;
        this.launchDir = this.anchorPosition - this.tongueTransform.position;
        bool shouldMove = (this.wallWalkUpDir == Vector3.up && this.launchDir.y > 0f) || (this.wallWalkUpDir == Vector3.right && this.launchDir.x > 0f) || (this.wallWalkUpDir == Vector3.left && this.launchDir.x < 0f) || (this.wallWalkUpDir == -Vector3.up && this.launchDir.y < 0f);
        if(shouldMove || this.iState == State.FALL || this.iState == State.FUNNEL || this.iState == State.FUNNEL_TOP || this.eatingBug)
        {
            this.launchDir.z = 0.0f;
            // The argument is true only when falling toward a non-FLING anchor; ShootTongue itself
            // branches on iState.
            this.ShootTongue(this.iState == State.FALL && this.anchorType != AnchorPoint.AnchorType.FLING);
        }
    }
    
    /// <summary>
    /// Once TongueUpdate has set launched and nothing is held, resolves the shot: auto-attach
    /// targets are taken at once; otherwise a ray growing with the tongue is scanned for the aimed
    /// same-colored anchor, a bug or the tapped paint, or blocking ground.
    /// </summary>
    private void CheckLaunchedTongue()
    {
        if(this.launched && this.anchor == null)
        {
            if (this.autoAttach)
            {
                // A null target means the shot was fired for the bug, which is caught directly.
                if(this.autoAttachTo == null)
                {
                    this.CatchBug(this.bug.transform);
                }
                else
                {
                    this.ClearMoss();
                    this.AttachToAnchor(this.autoAttachTo);
                }
                this.autoAttach = false;
            }
            else
            {
                // A search that had already reached the limit when this frame began has missed.
                float searchedDist = this.checkDist;
                // At 60 fps the distance grows by about 333 per frame: 333, 667, then clamped to
                // 900; the following frame starts at 900 and resets.
                if (this.checkDist < MAX_DIST*2f)
                {
                    this.checkDist = Mathf.Clamp(this.checkDist + Time.deltaTime * this.SPEED, this.checkDist, this.MAX_DIST*2f);
                }
                if (searchedDist < MAX_DIST*2f)
                {
                    Debug.DrawLine(this.tongueTransform.position, this.tongue.Tip.position);
                    Vector3 offsetVec = this.tongue.Tip.position;
                    offsetVec.z = this.tongueTransform.position.z;
                    RaycastHit[] hits = this.RaycastOrdered(this.tongueTransform.position, (offsetVec - this.tongueTransform.position).normalized, this.checkDist);
                    // Hits come nearest first, so the first relevant hit decides the outcome.
                    for (int i = 0; i < hits.Length; i++)
                    {
                        AnchorPoint flowerPoint = hits[i].collider.GetComponent<AnchorPoint>();
                        
                        if (flowerPoint && this.chamScript.currentColor == flowerPoint.color)
                        {
                            // Only the anchor the player touched, or the one chosen in STATIONARY,
                            // is taken; other same-colored anchors on the path are passed over.
                            if (flowerPoint == ChamInput.AnchorHit || flowerPoint == this.anchorToAttachTo)
                            {
                                AttachToAnchor(flowerPoint);
                                this.ClearMoss();
                                break;
                            }
                        }
                        // Bugs, or exactly the tapped paint collider on layer 13, are caught only
                        // from STATIONARY.
                        if (hits[i].collider.tag == "Bug" || ( (hits[i].collider.gameObject.layer == 13) && (this.paintHit != null) && (hits[i].collider == this.paintHit.collider) ) )
                        {
                            if (this.iState == State.STATIONARY)
                            {
                                this.CatchBug(hits[i].collider.transform);
                                break;
                            }
                        }
                        // Ground on layer 8 or 10 ends the shot and stands the chameleon on its
                        // surface again.
                        if(hits[i].collider.gameObject.layer == 8 || hits[i].collider.gameObject.layer == 10)
                        {
                            this.launched = false;
                            this.Stationary(this.UpDirection);
                            break;
                        }
                    }
                }
                else
                {
                    this.checkDist = 0f;
                    this.launched = false;
                }
            }
        }
    }
    
    /// <summary>
    /// Attaches to anchorHit: settles air-time reporting, sets anchor, animation, flowerHit,
    /// anchorType and groundNormal, sticks the tongue or hides it for flesh-eaters, calls ZipTo,
    /// and drops off again if the anchor's color differs from the chameleon's.
    /// </summary>
    private void AttachToAnchor(AnchorPoint anchorHit)
    {
        this.fleshEating = false;
        if(this.airTime && this.iState == State.FALL)
        {
            this.airTime = false;
                    // Two or more seconds between anchors reports NinjaReptile through
                    // GameCenterBinding when no NinjaReptile key is stored for the alias; a stored
                    // Fail key changes only the last argument.
                    if(this.airTimer >= 2f && !P31Prefs.HasKey("NinjaReptile" + GameCenterBinding.playerAlias()))
                    {
                        string Edition = Objective.IsHDVersion ? "YOUR_HD_ACHIEVEMENT_PREFIX" : "YOUR_ACHIEVEMENT_PREFIX";
                        if(!P31Prefs.HasKey("NinjaReptile" + GameCenterBinding.playerAlias() + "Fail"))
                        {
                            GameCenterBinding.reportAchievement(Edition + ".NinjaReptile", 100f, true);
                        }
                        else
                        {
                            GameCenterBinding.reportAchievement(Edition + ".NinjaReptile", 100f, false);
                        }
                    }
        }
        this.grounded = false;
        this.anchor = anchorHit.transform.position;
        if(anchorHit.FleshEating)
        {
            this.chamSprite.PlayAnim("Fall");
        }
        else
        {
            this.chamSprite.PlayAnim("Hang");
        }
        this.yelled = false;
        this.fallTimer = 0f;
        this.flowerHit = anchorHit;
        this.anchorType = anchorHit.type;
        this.flowerHit.Open();
        switch (anchorHit.type)
        {
        case AnchorPoint.AnchorType.SWING:
            this.groundNormal = GroundNormal.DOWN;
            this.ropeScript.accelerateSwing = false;
            break;
        case AnchorPoint.AnchorType.LOTUS:
            this.groundNormal = GroundNormal.DOWN;
            this.ropeScript.accelerateSwing = true;
            break;
        case AnchorPoint.AnchorType.HELICOPTER:
        case AnchorPoint.AnchorType.PLUIS:
            this.groundNormal = GroundNormal.LEFT;
            this.ropeScript.accelerateSwing = false;
            break;
        case AnchorPoint.AnchorType.FLING:
            this.groundNormal = GroundNormal.LEFT;
            this.ropeScript.accelerateSwing = false;
            AudioManager.Play(this.audio, Random.value >= 0.5f ? AudioManager.SFX.WORM_SLIJM_1 : AudioManager.SFX.WORM_SLIJM_2, 0.25f);
            break;
        }
        this.stuckTo = anchorHit;

        this.stuckTimer = 0f;
        if (!this.stuckTo.FleshEating)
        {
            this.tongue.Show();
            this.tongue.Stick();
        }
        else
        {
            this.tongue.Hide();
        }
        // ZipTo needs stuckTo and anchor, so it runs after both are set.
        this.ZipTo();
        // FLING zips start part-way in by distance: t = 1 − d/450, so an anchor 225 units away
        // starts at t = 0.5 and one 450 or more away at 0 or below.
        if (anchorHit.type == AnchorPoint.AnchorType.FLING)
            this.t = 1f - Vector3.Distance(this.transform.position, anchorHit.transform.position)/RADIUS/2.8125f;
        // Color is checked last, so a mismatched anchor still opens and plays its sounds before
        // the chameleon falls away.
        if (anchorHit.color != this.chamScript.currentColor)
        {
            this.ropeScript.Disable();
            this.ReleaseTongue();
            this.iState = State.FALL;
        }
    }
    
    /// <summary>
    /// Pulls the chameleon onto toAttach from any situation: leaves the current ground and moss,
    /// releases any held tongue, attaches, then sets fleshEating; distance is only stored.
    /// </summary>
    public void AutoAttach(AnchorPoint toAttach, float distance)
    {
        this.fleshEatingDistance = distance;
        if (this.sittingOn)
        {
            this.sittingOn.Departed();
        }
        this.walkCursor.active = false;
        this.ClearMoss();
        this.ReleaseTongue();
        AudioManager.Play(this.audio, AudioManager.SFX.TONG_SCHIET2, 0.5f, 0.25f, true);
        this.AttachToAnchor(toAttach);
        this.fleshEating = true;
    }
    
    /// <summary>
    /// Physics.RaycastAll returns hits in no set order, so they are bubble-sorted by distance; 80,
    /// 20, 50 becomes 20, 50, 80 after one swapping pass and one clean pass.
    /// </summary>
    private RaycastHit[] RaycastOrdered(Vector3 pos, Vector3 dir, float distance)
    {
        RaycastHit[] hits = Physics.RaycastAll(pos, dir, distance);
        bool wasEdited = false;
        
        do
        {
            wasEdited = false;
            for (int i = 0; i < hits.Length - 1; i++)
            {
                if (hits[i].distance > hits[i+1].distance)
                {
                    RaycastHit temp = hits[i];
                    hits[i] = hits[i+1];
                    hits[i+1] = temp;
                    wasEdited = true;
                }
            }
        }
        while (wasEdited);

        return hits;
    }
    
    /// <summary>
    /// Shared start of Walk and WallWalk, refused outside STATIONARY, WALK and WALK_WALL: projects
    /// the cursor onto the current surface as walkTarget, sets walkDirection and orients sprite,
    /// walk particles and walk cursor for that surface and direction.
    /// </summary>
    private void WalkAll()
    {
        if (this.iState != State.STATIONARY && this.iState != State.WALK && this.iState != State.WALK_WALL)
        {
            return;
        }
        this.walkTarget = ChamInput.CursorPosition;
        this.walkTarget.z = this.transform.position.z;
        // Floors and ceilings keep the current y and walls the current x, so the walk stays on the
        // surface plane.
        if(this.UpDirection == Vector3.up || this.UpDirection == Vector3.down)
        {
            this.walkTarget.y = this.transform.position.y;
        }
        else
        {
            this.walkTarget.x = this.transform.position.x;
        }
        this.walkDirection = (this.walkTarget - this.transform.position).normalized;
        this.chamSprite.PlayAnim("Walk");
        Vector3 angles = this.chamSprite.transform.localRotation.eulerAngles;
        Vector3 partPos = this.baseParticlePos;
        Vector3 partAngles = this.walkParticle.transform.localRotation.eulerAngles;
        if(this.UpDirection == Vector3.up || this.UpDirection == Vector3.down)
        {
            // Under a ceiling the sprite is upside down, so walking right there takes the mirrored
            // facing that walking left takes on a floor.
            if((this.walkDirection.x < 0f && this.UpDirection == Vector3.up) || (this.walkDirection.x > 0f && this.UpDirection == Vector3.down))
            {
                partPos.x = Mathf.Abs(partPos.x);
                partAngles.y = 180f;
                angles.y = 180;
            }
            else
            {
                partPos.x = -Mathf.Abs(partPos.x);
                partAngles.y = 0f;
                angles.y = 0f;
            }
            if(this.UpDirection == Vector3.up)
            {
                angles.z = 0f;
            }
            else
            {
                angles.z = 180;
            }
        }
        else
        {
            if((this.walkDirection.y > 0f && this.UpDirection == Vector3.right) || (this.walkDirection.y < 0f && this.UpDirection == Vector3.left))
            {
                partPos.x = Mathf.Abs(partPos.x);
                partAngles.y = 180;
                angles.y = 180;
            }
            else
            {
                partPos.x = -Mathf.Abs(partPos.x);
                partAngles.y = 0f;
                angles.y = 0f;
            }
            if(this.UpDirection == Vector3.left)
            {
                angles.z = angles.y == 0f ? 90 : -90;
            }
            else if(this.UpDirection == Vector3.right)
            {
                angles.z = angles.y == 0f ? -90 : 90;
            }
        }
        this.chamSprite.transform.localRotation = Quaternion.Euler(angles);
        if(this.UpDirection == Vector3.right || this.UpDirection == Vector3.left)
        {
            this.walkCursor.transform.localRotation = Quaternion.Euler(0f, 0f, this.UpDirection == Vector3.left ? 90 : -90);
        }
        else
        {
            this.walkCursor.transform.localRotation = Quaternion.Euler(0f, 0f, this.UpDirection == Vector3.up ? 0 : 180);
        }
        // Particle offsets are worked out for an upright sprite and then rotated by the surface
        // angle.
        partPos = MathUtils.RotateZ(partPos, angles.z);
        partAngles.z += angles.z;
        this.chamSprite.transform.localRotation = Quaternion.Euler(angles);
        this.walkParticle.transform.localPosition = partPos;
        this.walkParticle.transform.localRotation = Quaternion.Euler(partAngles);
        this.walkDustParticle.transform.localPosition = partPos;
        this.walkDustParticle.transform.localRotation = Quaternion.Euler(partAngles);
        this.ShowWalkCursor();
    }
    
    /// <summary>
    /// Places the bobbing walk cursor over the tapped point projected onto the surface, 50 units
    /// out along UpDirection, at z = -50.
    /// </summary>
    private void ShowWalkCursor()
    {
        Vector3 target = ChamInput.CursorPosition;
        target.z = this.transform.position.z;
        if(this.UpDirection == Vector3.up || this.UpDirection == Vector3.down)
        {
            target.y = this.transform.position.y;
        }
        else
        {
            target.x = this.transform.position.x;
        }
        this.walkCursorTarget = target;
        this.walkCursor.active = true;
        this.walkCursorTarget.z = -50f;
        this.walkCursorTarget += this.UpDirection*Swing.MIN_ROLL_SPEED;
        this.walkCursor.transform.position = this.walkCursorTarget + this.UpDirection*Mathf.Abs(Mathf.Cos(Time.time * 6.28f) * 20f);
    }
    
    /// <summary>
    /// Walk and WallWalk set the state after WalkAll, even when WalkAll returned early.
    /// </summary>
    private void Walk()
    {
        this.WalkAll();
        this.iState = State.WALK;
    }
    
    private void WallWalk()
    {
        this.WalkAll();
        this.iState = State.WALK_WALL;
    }
    
    /// <summary>
    /// Looks 50 units straight down; on a hit it records the collider's GroundRect as sittingOn,
    /// which becomes null when there is none, and adopts a differing GroundRect color.
    /// </summary>
    private bool ChangeToFloorColor()
    {
        if (Physics.Raycast(this.transform.position, -Vector3.up, out this.collisionInfo, Swing.MIN_ROLL_SPEED, 1 << 8))
        {
            GroundRect groundRect = this.collisionInfo.collider.GetComponent<GroundRect>();
            this.sittingOn = groundRect;
            if (groundRect && groundRect.color != this.chamScript.currentColor)
            {
                this.chamScript.SetColor(groundRect.color);
            }
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Holds the Eatable at bugTransform with the tongue stuck to it; CATCH_BUG then reels it in.
    /// </summary>
    private void CatchBug(Transform bugTransform)
    {
        this.anchor = bugTransform.position;
        this.caughtBug = bugTransform.GetComponent<Eatable>();
        this.tongue.Stick();
        AudioManager.Play(AudioManager.SFX.OPGELIKT, 0.5f);
        this.iState = State.CATCH_BUG;
    }
    
    /// <summary>
    /// Puts the chameleon on the surface whose outward direction is upDir: facing from walk
    /// direction or incoming velocity, a slanted landing on an unmossed floor starts a roll, a
    /// landing from FALL plays LandNoHop, anything else Idle; then STATIONARY, no vertical speed,
    /// and a bug check unless rolling.
    /// </summary>
    private void Stationary(Vector3 upDir)
    {
        this.chamSprite.StopAnim();
        if (this.iState == State.FALL)
        {
            Swing.landed += 1;
        }
        float sideOffset;
        // When walking, the facing sign is the walk component along the surface, flipped on right
        // walls and ceilings to match the sprite's mirrored frame.
        if(this.iState == State.WALK || iState == State.WALK_WALL)
        {
            sideOffset = (this.iState == State.WALK || this.UpDirection == -Vector3.up) ? this.walkDirection.x : this.walkDirection.y;
            if(this.UpDirection == Vector3.right || this.UpDirection == -Vector3.up)
            {
                sideOffset *= -1f;
            }
        }
        else
        {
            sideOffset = MathUtils.AbsoluteAngleBetween(upDir, -this.rigidbody.velocity.normalized);
        }
        // Angle between the surface normal and the reversed velocity: 0 for a straight drop onto a
        // floor, 45 for velocity (-300, -300).
        float angleFromUp = Mathf.Abs(MathUtils.AbsoluteAngleBetween(upDir, -this.rigidbody.velocity.normalized));
        this.rollCount = 0;
        Vector3 angles = this.chamSprite.transform.localRotation.eulerAngles;        
        if(upDir == Vector3.up)
        {
            angles.z = 0f;
        }
        else if(upDir == -Vector3.up)
        {
            angles.z = 180;
        }
        // A floor landing from FALL slower than 50 units/s downward always gets y = 0.
        if(sideOffset >= 0 || (this.iState == State.FALL && upDir == Vector3.up && -this.rigidbody.velocity.y < Swing.MIN_ROLL_SPEED))
        {
            angles.y = 0f;
        }
        else
        {
            angles.y = 180;
        }
        
        Vector3 velocity = this.rigidbody.velocity;
        
        this.wallWalkUpDir = upDir;
        // Landing faster than 100 units/s downward leaves a two-second land effect, the dust one
        // in theme 2.
        if (velocity.y < -100)
        {
            if (LevelLoader.currentTheme == 2)
            {
                Object.Destroy(Object.Instantiate(this.LandDustParticle, this.transform.position, Quaternion.identity), 2f);
            }
            else
            {
                Object.Destroy(Object.Instantiate(this.LandParticle, this.transform.position, Quaternion.identity), 2f);
            }
        }
        
        // Over 16° from the normal on an unmossed floor rolls; the (-300, -300) landing rolls left
        // with particles mirrored to the right side.
        if (angleFromUp > 16f && upDir == Vector3.up && !this.InMoss(Vector3.up))
        {
            this.rollCount = 1;
            Vector3 partPos = this.rollParticle.transform.localPosition;
            Vector3 partAngles = this.rollParticle.transform.localRotation.eulerAngles;
            if(this.rigidbody.velocity.x < 0f)
            {
                partPos.x = Mathf.Abs(partPos.x);
                partAngles.y = 180f;
            }
            else
            {
                partPos.x = -Mathf.Abs(partPos.x);
                partAngles.y = 0f;
            }
            this.rollParticle.transform.localPosition = partPos;
            this.rollParticle.transform.localRotation = Quaternion.Euler(partAngles);
            this.rollDustParticle.transform.localPosition = partPos;
            this.rollDustParticle.transform.localRotation = Quaternion.Euler(partAngles);
            this.chamSprite.PlayAnim("Roll");
            AudioManager.Play(this.audio, AudioManager.SFX.MUNCH_BUIKSCHUIF_2, 0.15f, -0.1f, false);
        }
        else if(this.iState == State.FALL)
        {
            this.chamSprite.PlayAnim("LandNoHop");
            if(upDir == Vector3.up || upDir == -Vector3.up)
            {
                velocity.x = 0f;
            }
            else
            {
                velocity.y = 0f;
            }
        }
        else
        {
            this.chamSprite.PlayAnim("Idle");
        }
        if(upDir == Vector3.left)
        {
            angles.z = angles.y == 0f ? 90 : -90;
        }
        else if(upDir == Vector3.right)
        {
            angles.z = angles.y == 0f ? -90 : 90;
        }
        this.chamSprite.transform.localRotation = Quaternion.Euler(angles);
        // The state changes only here, after the checks above that read the previous iState.
        this.iState = State.STATIONARY;
        velocity.y = 0;
        this.rigidbody.velocity = velocity;
        if(this.rollCount == 0 && upDir == Vector3.up)
        {
            this.CheckForBug();
        }
        this.cameraFollowing.CalculateViewPositionStationary(false);
    }
    
    /// <summary>
    /// Within 50 units the bug is eaten at once and destroyed; within 180 with the bug first on a
    /// straight ray, goingToEatBug is set for STATIONARY to act on. Returns true in both cases and
    /// false without a bug.
    /// </summary>
    private bool CheckForBug()
    {
        if (!this.bug)
            return false;
        
        if (Vector3.Distance(this.tongueTransform.position, this.bug.transform.position) < 180f)
        {
            if (Vector3.Distance(this.tongueTransform.position, this.bug.transform.position) < 50f)
            {
                this.eatingBug = true;
                this.EatBug();
                Object.Destroy(this.bug.gameObject);
                return true;
            }
            else
            {
                if (Physics.Raycast(this.tongueTransform.position, (this.bug.transform.position - this.tongueTransform.position).normalized, out collisionInfo, 180f) && collisionInfo.collider.tag == "Bug")
                {
                    this.goingToEatBug = true;
                    return true;
                }
            }
        }
        
        return false;
    }
    
    /// <summary>
    /// Runs 0.35 s after Curious: aims at the bug and fires, through LaunchTongue when layer-8
    /// ground lies between; eatingBug lets LaunchTongue accept any direction, and autoAttach with a
    /// null target makes CheckLaunchedTongue catch the bug.
    /// </summary>
    private void ShootForBug()
    {
        this.iState = State.STATIONARY;
        this.eatingBug = true;
        this.launchDir = bug.transform.position - this.tongueTransform.position;
        if(Physics.Raycast(this.tongueTransform.position, this.launchDir.normalized, this.launchDir.magnitude, 1 << 8))
        {
            this.LaunchTongue(bug.transform.position);
        }
        else
        {
            this.launchDir = this.launchDir.normalized;
            this.ShootTongue(false);
        }
        this.autoAttach = true;
        this.autoAttachTo = null;
        this.paintHit = null;
        this.goingToEatBug = false;
    }
    
    /// <summary>
    /// Lowers every moss counter once per physics step, so they lapse unless raised again.
    /// </summary>
    private void FixedUpdate()
    {
        this.inMoss--;
        this.inMossLeft--;
        this.inMossRight--;
        this.inMossUp--;
        this.inMossDown--;
    }
    
    /// <summary>
    /// After all Updates: points the tongue tip at the held flower or anchor, keeps the body 40
    /// units inside the camera's horizontal limits, and lets go of moving anchors that leave the
    /// view.
    /// </summary>
    private void LateUpdate()
    {
        if(this.anchor != null)
        {
            if(this.stuckTo)
            {
                this.tongue.SetTipPosition(this.stuckTo.FlowerPos);
            }
            else
            {
                this.tongue.SetTipPosition((Vector3) this.anchor);
            }
        }
        // With XMIN = 0, a body at x = 25 is moved to x = 40 and its horizontal speed cleared.
        if(this.transform.position.x < this.cameraFollowing.XMIN + 40)
        {
            this.transform.position = this.transform.position + (this.cameraFollowing.XMIN + 40 - this.transform.position.x)*Vector3.right;
            Vector3 velocity = this.rigidbody.velocity;
            velocity.x = 0f;
            this.rigidbody.velocity = velocity;
        }
        else if(this.transform.position.x > this.cameraFollowing.XMAX - 40)
        {
            this.transform.position = this.transform.position - (this.transform.position.x - this.cameraFollowing.XMAX + 40)*Vector3.right;
            Vector3 velocity = this.rigidbody.velocity;
            velocity.x = 0f;
            this.rigidbody.velocity = velocity;
        }
        // A PLUIS or HELICOPTER flower past XMIN, XMAX or above YMAX drops the chameleon into
        // FALL.
        if(this.iState == State.SWING)
        {
            if(this.stuckTo.type == AnchorPoint.AnchorType.PLUIS || this.stuckTo.type == AnchorPoint.AnchorType.HELICOPTER)
            {
                if(this.stuckTo.FlowerPos.x < this.cameraFollowing.XMIN || this.stuckTo.FlowerPos.x > this.cameraFollowing.XMAX || this.stuckTo.FlowerPos.y > this.cameraFollowing.YMAX)
                {
                    this.ropeScript.Disable();
                    this.ReleaseTongue();
                    this.iState = State.FALL;
                }
            }
        }
    }
    
    /// <summary>
    /// Curved zip position at t: the body heads for zipCenter, where a line from launchPosition
    /// touches a RADIUS circle round the anchor, scaled by t², and bows sideways by sin(π·t²) times
    /// 10% of the horizontal distance, which is zero again at t = 1.
    /// </summary>
    private Vector3 ZipToPart1Ver2(float t)
    {
        Vector3 zipPos = Vector3.zero;
        
        float launchTangent = MathUtils.AbsoluteAngleBetween(Vector3.up, (Vector3) this.anchor - this.launchPosition);
        if (launchTangent < 0)
        {
            launchTangent *= -1f;
        }
        launchTangent /= 90f;
        
        Vector3 zipCenter = Vector3.zero;
        float flowerDirAngle = MathUtils.AbsoluteAngleBetween(Vector3.right, this.launchPosition - (Vector3) this.anchor);
        // acos(RADIUS/d) is the angle at the anchor between the direction to the launch point and
        // the tangent point; it is added or subtracted depending on which side the launch lies.
        float angleDifference = Mathf.Acos(Swing.RADIUS / Vector3.Distance(this.launchPosition, (Vector3) this.anchor));
        if (flowerDirAngle < -90 || flowerDirAngle > 90)
        {
            flowerDirAngle += angleDifference / Mathf.PI * 180f;
        }
        else
        {
            flowerDirAngle -= angleDifference / Mathf.PI * 180f;
        }
        
        zipCenter = ((Vector3) this.anchor) + MathUtils.RotateZ(Vector3.right, flowerDirAngle) * Swing.RADIUS;

        Vector3 valueAngle = (zipCenter - this.launchPosition).normalized;
        // The bow direction is the travel direction turned -90° when the anchor lies to the right
        // of the launch point, +90° otherwise.
        if(((Vector3) this.anchor).x > this.launchPosition.x)
        {
            valueAngle = MathUtils.RotateZ(valueAngle, -90);
        }
        else
        {
            valueAngle = MathUtils.RotateZ(valueAngle, 90);
        }
        
        zipPos = this.launchPosition + (zipCenter - this.launchPosition)*t*t + Mathf.Sin(Mathf.PI*t*t)*valueAngle*Mathf.Abs(this.launchPosition.x - zipCenter.x)*0.1f;
        
        return zipPos;
    }
    
    /// <summary>
    /// Velocity used when leaving an UP/DOWN zip early: same zipCenter and bow direction as
    /// ZipToPart1Ver2, with 2t times the centre offset plus a cosine term for the bow.
    /// </summary>
    private Vector3 ZipToPart1DerivativeVer2(float t)
    {
        Vector3 zipPos = Vector3.zero;
        
        float launchTangent = MathUtils.AbsoluteAngleBetween(Vector3.up, (Vector3) this.anchor - this.launchPosition);
        if (launchTangent < 0)
        {
            launchTangent *= -1f;
        }
        launchTangent /= 90f;
        
        Vector3 zipCenter = Vector3.zero;
        float flowerDirAngle = MathUtils.AbsoluteAngleBetween(Vector3.right, this.launchPosition - (Vector3) this.anchor);
        float angleDifference = Mathf.Acos(Swing.RADIUS / Vector3.Distance(this.launchPosition, (Vector3) this.anchor));
        if (flowerDirAngle < -90 || flowerDirAngle > 90)
        {
            flowerDirAngle += angleDifference / Mathf.PI * 180f;
        }
        else
        {
            flowerDirAngle -= angleDifference / Mathf.PI * 180f;
        }
        
        zipCenter = (Vector3) this.anchor + MathUtils.RotateZ(Vector3.right, flowerDirAngle) * Swing.RADIUS;
        
        Vector3 valueAngle = (zipCenter - this.launchPosition).normalized;
        if(((Vector3) this.anchor).x > this.launchPosition.x)
        {
            valueAngle = MathUtils.RotateZ(valueAngle, -90);
        }
        else
        {
            valueAngle = MathUtils.RotateZ(valueAngle, 90);
        }
        
        zipPos = 2f*t*(zipCenter - this.launchPosition) + valueAngle*Mathf.Abs(this.launchPosition.x - zipCenter.x)*0.1f*2f*Mathf.PI*t*Mathf.Cos(Mathf.PI*t);
        
        return zipPos;
    }
    
    /// <summary>
    /// Straight pull from launchPosition to anchor eased by t²: t = 0.5 is a quarter of the way, t
    /// = 1 exactly at anchor; z is left at 0.
    /// </summary>
    private Vector3 SideLatch(float t)
    {
        Vector3 pos = Vector3.zero;
        Vector3 tongueToFlower = Vector3.zero;
        
        tongueToFlower.y = ((Vector3) this.anchor).y;
        tongueToFlower.x = ((Vector3) this.anchor).x;

        pos.x = this.launchPosition.x + (tongueToFlower.x - this.launchPosition.x)*t*t;
        pos.y = this.launchPosition.y + (tongueToFlower.y - this.launchPosition.y)*t*t;
        
        return pos;
    }
    
    /// <summary>
    /// (anchor − launchPosition)·t; ZIPTO's end normalises it, while an early LEFT/RIGHT release
    /// uses it as is, subject to the 562.5 cap.
    /// </summary>
    private Vector3 SideLatchDerivative(float t)
    {
        Vector3 pos = Vector3.zero;
        Vector3 tongueToFlower = Vector3.zero;
        
        tongueToFlower.y = ((Vector3) this.anchor).y;
        tongueToFlower.x = ((Vector3) this.anchor).x;

        pos.x = (tongueToFlower.x - this.launchPosition.x)*t;
        pos.y = (tongueToFlower.y - this.launchPosition.y)*t;
        
        return pos;
    }
    
    /// <summary>
    /// Editor outline of the collider box; the first call only finds the collider.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (this.mCollider)
        {
            Gizmos.DrawWireCube(this.mCollider.transform.position, this.mCollider.bounds.extents*2f);
        }
        else
        {
            this.mCollider = this.GetComponentInChildren<Collider>();
        }
    }
    
    /// <summary>
    /// Places the dots along a projectile path at the parked launch speed toward the pointer, with
    /// Update's 735.75 gravity: at 600 units/s straight right, the dot at 0.5 s sits 300 right and
    /// about 92 down, 20 units behind the body.
    /// </summary>
    private void UpdateTrail()
    {
        if(this.iState == State.AWAIT_LAUNCH)
        {
            Vector3 direction = (this.launchVelocity.magnitude*(ChamInput.MousePosition - (Vector3) this.anchor).normalized);
            for(int i = 0; i < NUM_TRAIL_DOTS; i++)
            {
                float t = i*0.1f + 0.1f;
                Vector3 pos = Vector3.zero;
                pos.y = this.transform.position.y + direction.y*t - 0.5f*735.75f*t*t;
                pos.x = this.transform.position.x + direction.x*t;
                pos.z = this.transform.position.z + 20f;
                this.trailDots[i].transform.position = pos;
            }
        }
    }
    
    /// <summary>
    /// Ignored when already DEAD; otherwise shows DoornParticle for two seconds, lets go, pops the
    /// body up at 150 units/s under gravity and reloads through LevelLoader.Reset one second later.
    /// </summary>
    public void Die()
    {
        if (this.iState == State.DEAD)
        {
            return;
        }
        Object.Destroy(Object.Instantiate(this.DoornParticle, this.transform.position - Vector3.forward*20f, Quaternion.Euler(-90f, 0f, 0f)), 2f);
        this.ReleaseTongue();
        this.rigidbody.velocity = Vector3.up*200*Swing.SPEED_MULTIPLIER;
        this.ropeScript.Disable();
        this.chamSprite.PlayAnim("Fall");
        this.iState = State.DEAD;
        this.grounded = false;
        Invoke("Reset", 1f);
    }
    
    private void Reset()
    {
        LevelLoader.Reset();
    }
    
    /// <summary>
    /// Any zip or swing ends in a fall when the chameleon's color changes.
    /// </summary>
    public void ChangedColor()
    {
        if(this.iState == State.ZIPTO || this.iState == State.SWING)
        {
            this.ropeScript.Disable();
            this.ReleaseTongue();
            this.chamSprite.PlayAnim("Fall");
            this.iState = State.FALL;
        }
    }
    
    /// <summary>
    /// Only non-zero velocities are saved, so a second pause while stopped keeps the first saved
    /// value.
    /// </summary>
    public void OnPause()
    {
        if (this.rigidbody.velocity != Vector3.zero)
        {
            this.oldVelocity = this.rigidbody.velocity;
            this.rigidbody.velocity = Vector3.zero;
        }
    }
    
    /// <summary>
    /// Restores and clears the saved velocity, so resuming twice leaves the body stopped.
    /// </summary>
    public void OnResume()
    {
        this.rigidbody.velocity = this.oldVelocity;
        this.oldVelocity = Vector3.zero;
    }
    
    public void Register()
    {
        PauseManager.Register(this);
    }
    
    /// <summary>
    /// Removes the objects Start created outside this hierarchy, the walk cursor and trail dots,
    /// and leaves PauseManager.
    /// </summary>
    private void OnDestroy()
    {
        if (this.walkCursor)
            Object.Destroy(this.walkCursor);
        if (this.trailDots != null)
        {
            foreach (Sprite dot in this.trailDots)
            {
                if (dot)
                {
                    Object.Destroy(dot.gameObject);
                }
            }
            this.trailDots = null;
        }
        PauseManager.Unregister(this);
    }
    
    /// <summary>
    /// The current funnel, FUNNEL_TOP and DEAD are ignored. A swinging or shooting chameleon is
    /// pulled in after more than 0.15 s attached, for a funnel other than the last one, or after
    /// 0.5 s without a funnel try; falling or grounded ones enter at once, grounded ones also
    /// clearing moss; FUNNEL just switches funnel.
    /// </summary>
    public void EnterFunnel(WindFunnel funnel)
    {
        if(this.currentFunnel == funnel || this.iState == State.FUNNEL_TOP || this.iState == State.DEAD)
        {
            return;
        }
        if (this.iState == State.SWING || this.launched)
        {
            // previousFunnel and the timers keep a chameleon that just left a funnel from being
            // pulled straight back in.
            if(this.stuckTimer > 0.15f || this.previousFunnel != funnel || this.tryTimer > 0.5f)
            {
                this.ReleaseTongue();
                this.ropeScript.Disable();
                if(this.chamSprite.CurAnimIndex != 3)
                {
                    this.chamSprite.PlayAnim("Fall");
                }
                this.iState = State.FUNNEL;
                this.currentFunnel = funnel;
            }
        }
        else if (this.iState == State.FALL)
        {
            this.iState = State.FUNNEL;
            this.currentFunnel = funnel;
            if(this.chamSprite.CurAnimIndex != 3)
            {
                this.chamSprite.PlayAnim("Fall");
            }
        }
        else if (this.iState == State.WALK || this.iState == State.WALK_WALL || this.iState == State.STATIONARY)
        {
            if(this.chamSprite.CurAnimIndex != 3)
            {
                this.chamSprite.PlayAnim("Fall");
            }
            this.walkCursor.active = false;
            this.ClearMoss();
            this.grounded = false;
            this.iState = State.FUNNEL;
            this.currentFunnel = funnel;
        }
        else if (this.iState == State.FUNNEL || this.iState == State.FUNNEL_TOP)
        {
            this.currentFunnel = funnel;
        }
    }
    
    /// <summary>
    /// Blocks moss for two physics steps and makes the moss under the current up direction fall
    /// apart, but only when its counter is still positive; at most one list is cleared.
    /// </summary>
    private void ClearMoss()
    {
        this.inMoss = 2;
        if(this.inMossLeft > 0 && this.UpDirection == Vector3.left && this.mossLeft.Count > 0)
        {
            foreach (Moss moss in this.mossLeft)
            {
                moss.FallApart();
            }
            this.mossLeft.Clear();
        }
        else if(this.inMossRight > 0 && this.UpDirection == Vector3.right && this.mossRight.Count > 0)
        {
            foreach (Moss moss in this.mossRight)
            {
                moss.FallApart();
            }
            this.mossRight.Clear();
        }
        else if(this.inMossUp > 0 && this.UpDirection == Vector3.up && this.mossUp.Count > 0)
        {
            foreach (Moss moss in this.mossUp)
            {
                moss.FallApart();
            }
            this.mossUp.Clear();
        }
        else if(this.inMossDown > 0 && this.UpDirection == Vector3.down && this.mossDown.Count > 0)
        {
            foreach (Moss moss in this.mossDown)
            {
                moss.FallApart();
            }
            this.mossDown.Clear();
        }
    }
    
    /// <summary>
    /// Only the current funnel counts. From FUNNEL, an upright funnel leaves the chameleon in
    /// FUNNEL_TOP and a tilted one in FALL, and exitedFunnel fires; in any state the funnel becomes
    /// previousFunnel, which blocks instant re-entry.
    /// </summary>
    public void ExitFunnel(WindFunnel funnel)
    {
        if(this.currentFunnel == funnel)
        {
            if(this.iState == State.FUNNEL)
            {
                if(this.currentFunnel.transform.up == Vector3.up)
                {
                    this.iState = State.FUNNEL_TOP;
                }
                else
                {
                    this.iState = State.FALL;
                }
                if(this.exitedFunnel != null)
                {
                    this.exitedFunnel();
                }
            }
            this.previousFunnel = this.currentFunnel;
            this.currentFunnel = null;
        }
    }
    
    /// <summary>
    /// Resets tryTimer; takes a swinging chameleon only after 0.15 s attached and for a funnel that
    /// is neither the last nor the current one, and takes any state other than SWING, FUNNEL, ZIPTO
    /// and DEAD at once.
    /// </summary>
    public void TryEnterFunnel(WindFunnel funnel)
    {
        this.tryTimer = 0f;
        if(this.iState == State.SWING && this.stuckTimer > 0.15f && this.previousFunnel != funnel && this.currentFunnel != funnel)
        {
            this.ReleaseTongue();
            this.ropeScript.Disable();
            if(this.chamSprite.CurAnimIndex != 3)
            {
                this.chamSprite.PlayAnim("Fall");
            }
            this.iState = State.FUNNEL;
            this.currentFunnel = funnel;
        }
        else if (this.iState != State.SWING && this.iState != State.FUNNEL && this.iState != State.ZIPTO && this.iState != State.DEAD)
        {
            if(this.chamSprite.CurAnimIndex != 3)
            {
                this.chamSprite.PlayAnim("Fall");
            }
            this.iState = State.FUNNEL;
            this.currentFunnel = funnel;
        }
    }
}
