/*
 * Drives a grab point the player can attach to. At start it shows the flower variant matching its
 * colour, or builds a flesh-eating head, and grows a steel stem out to the nearest ground
 * rectangle. It opens or closes as the player comes within range in a matching colour. Outside
 * code calls Hit, Departed and AutoAttach as the player grabs, lets go or should be pulled in.
 * Update then drifts used anchors, spins lotus flowers, shrinks or regrows the head and tries
 * auto-attaching, and LateUpdate writes the combined offsets onto the visuals. The player
 * references are static, shared by every anchor and looked up lazily in Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnchorPoint : MonoBehaviour
{
    /// <summary>
    /// Seconds that JustTouched stays true after Touched; Update counts touchTimer down by frame
    /// time.
    /// </summary>
    public const float TOUCH_TIME = 0.25f;

    /// <summary>
    /// Shared by every anchor; Start clears it so the next Update searches for the player again
    /// and, once found, refreshes the transform, rope and swing references too.
    /// </summary>
    private static Chameleon player;

    private static Swing playerSwing;
   
    private static RopeSim playerRopeSim;

    /// <summary>
    /// Colour variants, flower, cannon and flying visuals; activeColor is whichever variant (or the
    /// flesh-eating head) LateUpdate shifts by headOffset and the combined offsets.
    /// </summary>
    public GameObject Red, Blue, Yellow, Green, Purple, Flower, Cannon, Flying, activeColor;
    public bool open = true;
    /// <summary>
    /// Rope length handed to the player on auto-attach and the head's full size; flesh-eaters open
    /// and accept auto-attach requests within distance + 100.
    /// </summary>
    public float distance = 160f;
    /// <summary>
    /// While the player hangs here, the head shrinks by eatSpeed per second and eats the player
    /// once below eatDistance. Example: from the default size 160, shrinking 85 units to reach 75
    /// takes about 2.8 seconds.
    /// </summary>
    private float eatSpeed = 30f, eatDistance = 75f;

    private Animation flowerAnim;
    public bool parentSteel;

    public GroundRect.GroundColor color;
    public AnchorType type = AnchorType.SWING;
    /// <summary>
    /// Set by Hit for most types; once true, a non-flesh-eater ignores later hits and destroys
    /// itself on Departed.
    /// </summary>
    private bool used = false;
    public bool FleshEating = false;

    public bool LookingRight = false;

    /// <summary>
    /// Current drift velocity, seeded by Hit and eased toward targetSpeed in Update.
    /// </summary>
    private Vector3 moveDirection = Vector3.zero;
    private Vector3 targetSpeed = Vector3.zero;
    /// <summary>
    /// Accumulated drift, added to every visual's local position and to the open/close range
    /// checks.
    /// </summary>
    private Vector3 actualPosition = Vector3.zero;
    /// <summary>
    /// Jiggle built up while the player pulls on this anchor; LateUpdate damps it by 0.75 each
    /// frame and applies it scaled by 0.01.
    /// </summary>
    private Vector3 offsetVelocity = Vector3.zero;

    /// <summary>
    /// Loaded once and shared; OnDestroy clears ground so the next SpawnSteel searches the scene
    /// again.
    /// </summary>
    private static UnityEngine.Object Steel;
    private static UnityEngine.Object[] ground;
    private GameObject steel;
    private Sprite steelSprite;

    public GroundRect.GroundColor GetColor { get { return color; } }
    public float RopeDistance { get { return distance; } }

    /// <summary>
    /// Same 0.01 scale of offsetVelocity that LateUpdate subtracts from the visuals.
    /// </summary>
    public Vector3 Offset
    {
        get { return offsetVelocity * 0.01f; }
    }

    public Vector3 FlowerPos
    {
        get { return Flower.transform.position; }
    }

    /// <summary>
    /// Target drift velocities for the two moving types; Hit mirrors x when the hit came from the
    /// right.
    /// </summary>
    private Vector3 PLUIS_TARGET_SPEED = new Vector3(100, -50, 0);
    private Vector3 HELICOPTER_TARGET_SPEED = new Vector3(100, 50, 0);

    public Object particleResource;

    /// <summary>
    /// Counts each non-lotus anchor started; Departed lowers it when a non-flesh-eater destroys
    /// itself.
    /// </summary>
    public static int numFlowers = 0;

    private FleshEater head;
    private float xSpeed, ySpeed;

    /// <summary>
    /// headOffset holds the head's local position so LateUpdate can add it back, and stays zero
    /// without a head; animationOffset is the flying bob, zeroed while the player is attached.
    /// </summary>
    private Vector3 headOffset = Vector3.zero,
                    animationOffset = Vector3.zero;

    /// <summary>
    /// Flesh-eaters subscribe to the player's colour change and funnel exit, both of which can
    /// request an auto-attach. The stem is built by SpawnSteel after a 0.01 second Invoke, not
    /// inside Start.
    /// </summary>
    void Start()
    {
        if(FleshEating)
        {
            Chameleon.singleton.changedColor += ChameleonChangedColor;
            Chameleon.singleton.GetComponent<Swing>().exitedFunnel += PlayerExitedFunnel;
        }

        if (type != AnchorType.LOTUS)
            numFlowers++;
            
        ySpeed = Random.Range(2.5f, 5f);
        xSpeed = Random.Range(0.5f, 1.5f);

        player = null;
        if (Steel == null)
            Steel = Resources.Load("LevelPieces/Steel");
        Invoke("SpawnSteel", 0.01f);

        // All colour variants start hidden; only the one matching color is shown below, and none
        // for a flesh-eater.
        Green.active = Yellow.active = Blue.active = Purple.active = Red.active = false;

        if (Cannon)
            Cannon.active = false;
        if (Flying)
            Flying.active = false;

        if (!FleshEating)
        {
            switch (color)
            {
                case GroundRect.GroundColor.Green:
                    activeColor = Green;
                    Green.active = true;
                    break;

                case GroundRect.GroundColor.Red:
                    activeColor = Red;
                    Red.active = true;
                    break;

                case GroundRect.GroundColor.Blue:
                    activeColor = Blue;
                    Blue.active = true;
                    break;

                case GroundRect.GroundColor.Yellow:
                    activeColor = Yellow;
                    Yellow.active = true;
                    break;

                case GroundRect.GroundColor.Magenta:
                    activeColor = Purple;
                    Purple.active = true;
                    break;
            }
        }
        else
        {
            // The head is parented here at a fixed local offset, sized to the rope distance, and
            // becomes activeColor; its tongue slacks for every type except lotus.
            head = (Instantiate(Resources.Load("Prefabs/FleshEatingHead")) as GameObject).GetComponent<FleshEater>();
            head.transform.parent = transform;
            head.transform.localPosition = new Vector3(-13.15503f, -17.62439f, -5f);
            headOffset = new Vector3((-13.15503f), (-17.62439f), (-5f));

            head.size = distance;

            head.Init(this);
            head.tongue.ShouldSlack = (type != AnchorType.LOTUS);

            activeColor = head.gameObject;

            // Flip mirrors the head and its x offset so it faces right.
            if (LookingRight)
                Flip();
        }

        // Moving types are placed at z = -2.
        if (type == AnchorType.HELICOPTER || type == AnchorType.PLUIS)
        {
            Vector3 pos = transform.position;
            pos.z = -2f;
            transform.position = pos;
        }

        // A lotus starts with its animation stopped; Open or Update starts it later.
        flowerAnim = Flower.GetComponent<Animation>();
        if (type == AnchorType.LOTUS)
            flowerAnim.Stop();
    }

    public float touchTimer;

    public bool JustTouched
    {
        get { return touchTimer > 0; }
    }

    public void Touched()
    {
        touchTimer = TOUCH_TIME;
    }

    /// <summary>
    /// Swaps the flower and colour variant for the cannon and clears rotation; nothing happens
    /// without a cannon. DeactivateCannon reverses this by showing the variant matching color
    /// again.
    /// </summary>
    public void ActivateCannon()
    {
        if (Cannon)
        {
            Flower.active = false;
            Cannon.active = true;

            Green.active = Yellow.active = Blue.active = Purple.active = Red.active = false;

            transform.rotation = Quaternion.identity;
        }
    }

    public void DeactivateCannon()
    {
        if (Cannon)
        {
            Flower.active = true;
            Cannon.active = false;

            switch (color)
            {
                case GroundRect.GroundColor.Green:
                    Green.active = true;
                    break;

                case GroundRect.GroundColor.Red:
                    Red.active = true;
                    break;

                case GroundRect.GroundColor.Blue:
                    Blue.active = true;
                    break;

                case GroundRect.GroundColor.Yellow:
                    Yellow.active = true;
                    break;

                case GroundRect.GroundColor.Magenta:
                    Purple.active = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the stem 10 units behind the anchor, keeping it as a child only when parentSteel is
    /// set. The anchor is projected onto every GroundRect, using its scales times 100 as width and
    /// height, and the closest point at the anchor's depth becomes the stem's base. At least one
    /// GroundRect must exist, since pointsOnRect[0] is read.
    /// </summary>
    private void SpawnSteel()
    {
        steel = UnityEngine.Object.Instantiate(Steel) as GameObject;
        steel.transform.parent = transform;
        steel.transform.localPosition = Vector3.forward * 10;

        if (!parentSteel)
            steel.transform.parent = null;

        if (ground == null)
        {
            ground = GameObject.FindObjectsOfType(typeof(GroundRect));
        }

        List<Vector3> pointsOnRect = new List<Vector3>();
        foreach (GroundRect rect in ground)
        {
            Vector3 onRect = MathUtils.GetPointOnRectangle(rect.transform.position,
                                                            rect.localScaleX * 100f,
                                                            rect.localScaleY * 100f, transform.position);
            onRect.z = transform.position.z;

            pointsOnRect.Add(onRect);
        }


        Vector3 closest = pointsOnRect[0];

        foreach (Vector3 vec in pointsOnRect)
        {
            if (Vector3.Distance(transform.position, vec) < Vector3.Distance(transform.position, closest))
                closest = vec;
        }

        // A base left of the anchor makes TransformSteel flip the stem 180 degrees about x.
        if (closest.x < transform.position.x)
            flipSteel = true;

        steelSprite = steel.GetComponent<Sprite>();
        steelAttachPoint = closest;
        steelSize = steelSprite.width;
        TransformSteel();


        // Flesh-eaters are forced open once the stem exists.
        if (FleshEating)
        {
            open = true;
            Open();
        }

    }

    /// <summary>
    /// Scales the stem so its sprite covers the base-to-flower distance plus 5 percent and rotates
    /// it along that line. Example: a distance of 200 with a 100-wide sprite gives a factor of 2.1,
    /// a 210-wide sprite and an offset scaled by 2.1.
    /// </summary>
    private void TransformSteel()
    {
        float steelFactor = Vector3.Distance(Flower.transform.position, steelAttachPoint) * 1.05f / steelSize;

        steel.transform.localScale = Vector3.one;
        steel.transform.eulerAngles = Vector3.forward * MathUtils.AbsoluteAngleBetween(Vector3.right, (Flower.transform.position - steelAttachPoint).normalized);

        if (flipSteel) steel.transform.Rotate(180, 0, 0);

        Sprite steelSprite = steel.GetComponent<Sprite>();
        steelSprite.SetSize(steelSprite.width * steelFactor, steelSprite.height * steelFactor);
        steelSprite.offset *= steelFactor;
    }

    /// <summary>
    /// Unhooks the player events added in Start and clears the shared ground cache.
    /// </summary>
    private void OnDestroy()
    {
        if (Steel)
        {
            Steel = new Object();
            Steel = null;
        }

        if (FleshEating)
        {
            if (playerSwing)
                playerSwing.exitedFunnel -= PlayerExitedFunnel;

            Chameleon.singleton.changedColor -= ChameleonChangedColor;
        }

        ground = null;
    }

    /// <summary>
    /// Returns early while Open or OpenIdle plays; a lotus opens only while not spinning.
    /// forcedOpen keeps Update from zeroing a closed lotus's spin until Departed clears it.
    /// </summary>
    public void Open()
    {
        if (flowerAnim.IsPlaying("Open") || flowerAnim.IsPlaying("OpenIdle")) return;

        if (type != AnchorType.LOTUS || rotateSpeed == 0)
        {
            flowerAnim.Play("Open");

            if (head)
                head.Open();

            switch (type)
            {
                case AnchorType.LOTUS:
                    flowerAnim.PlayQueued("OpenIdle");
                    break;
            }

            forcedOpen = true;
        }
    }

    /// <summary>
    /// Update zeroes horizontal drift while moveSideWays is above zero, and LateUpdate decrements
    /// it each frame, so this lasts about two frames.
    /// </summary>
    public void StopMovingSideways()
    {
        moveSideWays = 2;
    }

    /// <summary>
    /// The head's x offset is negated when head.Flipped is true, and the same offset is stored for
    /// LateUpdate.
    /// </summary>
    private void Flip()
    {
        head.Flip();

        Vector3 flippedOffset = new Vector3(-13.15503f, -17.62439f, -5f);
        flippedOffset.x = -13.15503f * (head.Flipped ? -1 : 1);

        headOffset = flippedOffset;
        head.transform.localPosition = flippedOffset;
    }

    /// <summary>
    /// Stores the hit velocity as drift and sets the response for this type; once used, only a
    /// flying flesh-eater reacts again.
    /// </summary>
    public void Hit(Vector3 velocity)
    {
        if (used)
            if (Flying && FleshEating)
                ;
            else
                return;

        moveDirection = velocity;
        switch (type)
        {
            case AnchorType.PLUIS:
                {
                    used = true;
                    targetSpeed = PLUIS_TARGET_SPEED;

                    if (velocity.x < 0)
                        targetSpeed.x *= -1; //If the chamaeleon hit it from the right, go left

                    break;
                }
            case AnchorType.HELICOPTER:
                {
                    used = true;
                    targetSpeed = HELICOPTER_TARGET_SPEED;

                    if (velocity.x < 0)
                        targetSpeed.x *= -1; //If the chamaeleon hit it from the right, go left

                    Flower.active = false;
                    Flying.active = true;

                    break;
                }
            // Swing anchors stop drifting; a flesh-eating one stays unused, so later hits still
            // reach this switch.
            case AnchorType.SWING:
                {
                    targetSpeed = moveDirection = Vector3.zero;

                    used = !FleshEating;
                    break;
                }
            case AnchorType.FLING:
                {
                    targetSpeed = moveDirection = Vector3.zero;
                    used = true;
                    break;
                }
            // Spin starts at +1 when the player is left of the anchor and -1 otherwise; used is
            // not set.
            case AnchorType.LOTUS:
                {
                    if (playerTransform.position.x < transform.position.x)
                        rotateSpeed = 1;
                    else
                        rotateSpeed = -1;

                    break;
                }
        }
    }

    private bool forcedOpen = false;
    internal bool eatingChameleon = false;

    internal int moveSideWays = 0;

    /// <summary>
    /// Set by AutoAttach; enteredRange also lets a player in the FUNNEL state be grabbed.
    /// </summary>
    private bool tryAutoAttach = false,
                 enteredRange = false;
    /// <summary>
    /// Departed sets this to 1 and Update counts it down; the head regrows as it falls, and
    /// auto-attach waits until it drops below zero.
    /// </summary>
    private float cannotEatTimer = 0;

    private static Transform playerTransform = null;
    /// <summary>
    /// Does nothing while paused. Otherwise it finds the player, drives the head and jiggle while
    /// the player hangs here, drifts used anchors, handles opening, lotus spin and auto-attach in
    /// that order.
    /// </summary>
    private void Update()
    {
        if (OptionsMenuInGame.Paused)
            return;

        if (player == null)
        {
            player = FindObjectOfType(typeof(Chameleon)) as Chameleon;

            if (player != null)
            {
                playerTransform = player.transform;
                playerRopeSim = player.GetComponent<RopeSim>();
                playerSwing = player.GetComponent<Swing>();
            }
        }

        // The pull from the player adds to offsetVelocity each frame; LateUpdate damps and applies
        // it.
        if (playerSwing && playerSwing.stuckTo == this)
        {
            animationOffset = Vector3.zero;

            offsetVelocity += (transform.position - playerTransform.position);

            if (FleshEating)
            {
                head.tongue.enabled = true;
                head.size -= Time.deltaTime * eatSpeed;
                head.UpdateRadialSprites(head.size);

                // The tongue tip sits 30 units down and 15 units left along the player sprite's
                // own axes.
                head.tongue.SetTipPosition(playerSwing.transform.position - playerSwing.Sprite.transform.up * 30f - playerSwing.Sprite.transform.right * 15f);

                if (head.size < eatDistance && !eatingChameleon)
                {
                    playerSwing.GetEaten();
                    eatingChameleon = true;
                }
            }
        }
        else if(FleshEating)
        {
            // Regrows the head while the player is free and alive: size lerps from 50 at a
            // cooldown of 1 up to distance at 0. Example: with distance 160 and a timer of 0.5,
            // size is 105.
            if (head.size < distance && playerSwing.GetState != Swing.State.DEAD && cannotEatTimer >= 0)
            {
                head.size = Mathf.Lerp(50, distance, Mathf.Clamp01((1 - cannotEatTimer)));

                if (head.size > distance)
                    head.size = distance;

                head.UpdateRadialSprites(head.size);

                head.tongue.Hide();
            }

            // A used flying flesh-eater bobs 10 units vertically and 5 horizontally at the random
            // speeds picked in Start.
            if (Flying && used)
            {
                animationOffset = Vector3.up * Mathf.Sin(Time.time * ySpeed) * 10f +
                                  Vector3.right * Mathf.Cos(Time.time * xSpeed) * 5f;
            }
        }

        if (touchTimer > 0)
            touchTimer -= Time.deltaTime;

        // Used anchors drift only while the player is attached; moveDirection closes on
        // targetSpeed at a rate of 2 per second. Example: from zero toward (100,-50,0) with
        // deltaTime 0.02, one frame gives (4,-2,0).
        if (used && playerSwing.stuckTo == this)
        {
            moveDirection -= (moveDirection - targetSpeed) * Time.deltaTime * 2;

            if (moveSideWays > 0)
                moveDirection.x = 0;

            actualPosition += moveDirection * Time.deltaTime;
        }

        // Unused anchors and flesh-eaters open when the player, measured to the drifted position,
        // is within range and in the same colour, and close when either stops holding. The range
        // is distance + 100 for flesh-eaters (260 at the default) and 450 otherwise.
        if (!used || FleshEating)
        {
            float openDistance = FleshEating ? distance + 100 : 450f;

            if (!open && Vector3.Distance(playerTransform.position, transform.position + actualPosition) <= openDistance && color == player.currentColor)
            {
                if (head)
                    head.Open();

                if (!FleshEating)
                {
                    flowerAnim.Play("Open");

                    switch (type)
                    {
                        case AnchorType.LOTUS:
                            flowerAnim.PlayQueued("OpenIdle");
                            break;
                    }
                }

                open = true;
            }
            else if (open)
            {
                if (Vector3.Distance(playerTransform.position, transform.position + actualPosition) > openDistance || color != player.currentColor)
                {
                    if (!FleshEating)
                    {
                        flowerAnim.Play("Close");
                        flowerAnim.PlayQueued("CloseIdle");
                    }

                    if (head)
                        head.Close();

                    open = false;
                }
            }

            // Once its animation finishes, an open lotus turns its spin toward the player's side
            // by 2 per second. It copies the rope's rotate direction while held and is clamped to
            // one turn per second.
            if (open && type == AnchorType.LOTUS)
            {
                if (!flowerAnim.isPlaying && playerSwing.stuckTo != this)
                {
                    if (playerTransform.position.x < transform.position.x)
                        rotateSpeed += Time.deltaTime * 2;
                    else
                        rotateSpeed -= Time.deltaTime * 2;
                }

                if (playerSwing.stuckTo == this && playerRopeSim)
                    rotateSpeed = playerRopeSim._rotateDirection;

                rotateSpeed = Mathf.Clamp(rotateSpeed, -1, 1);

                Flower.transform.Rotate(0, 0, rotateSpeed * Time.deltaTime * 360);
            }
            else if (type == AnchorType.LOTUS && !forcedOpen)
            {
                rotateSpeed = 0f;
            }

            cannotEatTimer -= Time.deltaTime;

            // The auto-attach waits out Departed's cooldown, then needs a clear line to the
            // player, a matching colour and an allowed state. Leaving distance + 100 cancels the
            // request, and if no attempt runs after the cooldown ends the request is dropped.
            if (tryAutoAttach && playerSwing.stuckTo != this && playerSwing.GetState != Swing.State.DEAD && cannotEatTimer < 0)
            {
                Vector3 anchorPoint = transform.position;
                Vector3 casterPos = (playerSwing.transform.position - transform.position);
                Vector3 direction = casterPos.normalized;
                Vector3 anchorPos = playerSwing.transform.position - transform.position;

                if (!Physics.Raycast(anchorPoint, direction, anchorPos.magnitude, 1 << 8) && player.currentColor == color) //The 8 is the Wall layer mask
                {
                    if ((playerSwing.GetState == Swing.State.FALL ||
                       playerSwing.GetState == Swing.State.STATIONARY ||
                       playerSwing.GetState == Swing.State.WALK ||
                       playerSwing.GetState == Swing.State.WALK_WALL ||
                       playerSwing.GetState == Swing.State.JUMP ||
                       playerSwing.GetState == Swing.State.CATCH_BUG ||
                       (playerSwing.GetState == Swing.State.FUNNEL && enteredRange)))
                    {
                        head.tongue.Show();
                        playerSwing.AutoAttach(this, distance);
                        tryAutoAttach = enteredRange = false;
                    }
                }

                if (((playerSwing.transform.position - transform.position).magnitude) > distance + 100)
                    tryAutoAttach = enteredRange = false;
            }
            else if (cannotEatTimer <= 0)
                tryAutoAttach = false;
        }
    }

    public void EatChameleon()
    {
        head.Close();
        head.tongue.Hide();
        head.HideRadialSprites();
    }

    /// <summary>
    /// Only flags the request; Update carries it out once its checks pass.
    /// </summary>
    public void AutoAttach()
    {
        enteredRange = true;
        tryAutoAttach = true;
    }

    /// <summary>
    /// Both player events request auto-attach only when the player is within distance + 100.
    /// </summary>
    private void PlayerExitedFunnel()
    {
        if (Vector3.Distance(playerSwing.transform.position, transform.position) <= distance + 100)
            AutoAttach();
    }

    private void ChameleonChangedColor(GroundRect.GroundColor newColor)
    {
        if (Vector3.Distance(playerSwing.transform.position, transform.position) <= distance + 100)
            AutoAttach();
    }

    /// <summary>
    /// Called when the player lets go. It starts the one-second auto-attach cooldown, and a used or
    /// fling non-flesh-eater spawns its particles at the drifted position and destroys itself.
    /// </summary>
    public void Departed()
    {
        forcedOpen = false;
        cannotEatTimer = 1f;

        if (used || (type == AnchorType.FLING))
        {
            if (!FleshEating)
            {
                if (particleResource)
                    Instantiate(particleResource, transform.position + actualPosition, Quaternion.identity);

                Destroy(gameObject);
                numFlowers--;
            }
        }

        if(FleshEating)
            head.tongue.Hide();
    }

    /// <summary>
    /// Editor view: a 100-radius sphere in the anchor's colour, plus a blue sphere of the rope
    /// distance around the head's position for flesh-eaters.
    /// </summary>
    private void OnDrawGizmos()
    {
        switch (color)
        {
            case GroundRect.GroundColor.Green:
                Gizmos.color = Color.green;
                break;

            case GroundRect.GroundColor.Red:
                Gizmos.color = Color.red;
                break;

            case GroundRect.GroundColor.Blue:
                Gizmos.color = Color.blue;
                break;

            case GroundRect.GroundColor.Yellow:
                Gizmos.color = Color.yellow;
                break;

            case GroundRect.GroundColor.Magenta:
                Gizmos.color = Color.magenta;
                break;
        }

        Gizmos.DrawWireSphere(transform.position, 100);


        if (FleshEating)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position + new Vector3((-13.15503f) * (LookingRight ? -1 : 1), (-17.62439f), 0), distance);
        }
    }
    
    private Vector3 steelAttachPoint;
    private float steelSize;
    private bool flipSteel = false;

    /// <summary>
    /// Lotus spin in turns per second, kept within [-1, 1] by Update.
    /// </summary>
    private float rotateSpeed = 0f;

    /// <summary>
    /// Each visual's local position is the bob plus drift minus the damped jiggle; the head or
    /// colour variant also gets headOffset and sits 1 unit toward -z. Example: offsetVelocity 100
    /// becomes 75, shifting visuals by 0.75, then about 56.
    /// </summary>
    private void LateUpdate()
    {
        if (offsetVelocity != Vector3.zero || animationOffset != Vector3.zero)
        {
            offsetVelocity *= .75f;
            offsetVelocity.z = 0f;

            activeColor.transform.localPosition = animationOffset + headOffset + actualPosition - offsetVelocity * .01f - Vector3.forward;
        }

        Flower.transform.localPosition = animationOffset + actualPosition - offsetVelocity * .01f;
        if (Flying)
            Flying.transform.localPosition = animationOffset + actualPosition - offsetVelocity * .01f;

        // Counts down the side-drift block set by StopMovingSideways.
        moveSideWays--;
    }

    /// <summary>
    /// Values set per anchor in type; Hit and Update choose their behaviour from them.
    /// </summary>
    public enum AnchorType
    {
        SWING = 0,
        LOTUS,
        FLING,
        HELICOPTER,
        PLUIS,
        FLESH_EATING
    }
}
