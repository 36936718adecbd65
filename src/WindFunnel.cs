/*
 * Builds a wind funnel from stacked 239-unit segments centred on the object, with a flower and
 * particles at the bottom end and a flower top with particles at the top end. When
 * shouldSpawnSteel is set, a steel sprite is parented to the flower, then stretched and rotated to
 * reach the closest point on any GroundRect. The trigger capsule forwards enter, stay and exit
 * events to a Swing found lazily and shared through a static field. Awake caches Transform before
 * Start builds the pieces.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CapsuleCollider))]

public class WindFunnel : MonoBehaviour
{

    public Object funnelPrefab;
    public Object flowerPrefab;
    public Object flowerTopPrefab;
    public Object Steel;
    public Object particlesTop;
    public Object particlesFlower;
    public bool shouldSpawnSteel;
	
	
	
    private GameObject Flower;
    private Object[] ground;
    private Vector3 steelPos;
    private Vector3 steelAttachPoint;
    private GameObject steel;
    private const bool parentSteel = true;
    
	private Sprite steelSprite;
    private float steelSize;
    private bool flipSteel;
    /// <summary>
    /// Segment count; it drives the capsule height, the segment placement and the end positions.
    /// </summary>
    public int sections = 1;

    /// <summary>
    /// Static, so one found Swing serves every funnel; the trigger callbacks retry the search while
    /// it is missing.
    /// </summary>
    private static Swing swing;
    public Transform Transform;

    void Awake()
    {
        Transform = transform;
    }

    void Start()
    {
        // Capsule height spans all segments, e.g. 3 sections give 717 units.
        collider.isTrigger = true;

        (collider as CapsuleCollider).height = 239 * sections;

        for (int i = 0; i < sections; i++)
        {
            // Centres segment i on the funnel along its up axis: with 2 sections the offsets are
            // -119.5 and 119.5.
            GameObject newTong = Instantiate(funnelPrefab, transform.position + transform.up *
                                              (-(sections * .5f) * 239 + i * 239 + (239 * .5f)),
                                              transform.rotation) as GameObject;

            Vector3 pos = newTong.transform.position;
            pos.z = -10f;
            newTong.transform.position = pos;

            newTong.transform.parent = transform;
        }

        // Flower sits 30 units inside the bottom end, e.g. 209 units below centre for 2 sections.
        Flower =
            Instantiate(flowerPrefab, transform.position - transform.up * (sections * .5f * 239 - 30f),
                        transform.rotation) as GameObject;
        Flower.transform.parent = transform;
        
		Vector3 forward = Flower.transform.localPosition;
        forward.z = 2;
        Flower.transform.localPosition = forward;

		GameObject particles = Instantiate(particlesFlower, Flower.transform.position, transform.rotation) as GameObject;
        // Tilts the particles -90 about world x, rolls them by the funnel's z angle, then shifts
        // them 50 along the flower's up and 20 along world -z.
        particles.transform.Rotate(-90, 0, 0, Space.World);
        particles.transform.Rotate(0, 0, transform.rotation.eulerAngles.z, Space.World);
        particles.transform.Translate(Flower.transform.up * 50f - Vector3.forward*20f, Space.World);
		
        // Steel start point, 30 units below the flower along the funnel's up axis.
        steelPos = Flower.transform.position - transform.up * 30;

        GameObject newFlowerTop =
            Instantiate(flowerTopPrefab, transform.position + transform.up*(sections*.5f*239f),
                        transform.rotation) as GameObject;
        newFlowerTop.transform.parent = transform;
		
		Vector3 back = newFlowerTop.transform.localPosition;
        back.z = -13;
        newFlowerTop.transform.localPosition = back;
		
		particles = Instantiate(particlesTop, newFlowerTop.transform.position, Quaternion.identity) as GameObject;
        particles.transform.Rotate(-90, 0, 0, Space.World);
        particles.transform.Rotate(0, 0, transform.rotation.eulerAngles.z, Space.World);
		

        if (shouldSpawnSteel)
            SpawnSteel();
    }

    void SpawnSteel()
    {
        steel = Instantiate(Steel) as GameObject;
        steel.transform.parent = Flower.transform;
        steel.transform.localPosition = Vector3.forward * 10 - Vector3.up * 30;

        // GroundRect objects are searched once and reused on later calls.
        if (ground == null)
            ground = FindObjectsOfType(typeof (GroundRect));

        List<Vector3> possibleEnds = new List<Vector3>();

        foreach (GroundRect g in ground)
        {
            Vector3 endpoint = MathUtils.GetPointOnRectangle(
                                                             g.transform.position,
                                                             g.localScaleX * 100,
                                                             g.localScaleY * 100,
                                                             Flower.transform.position);

            // Each end takes the funnel's z so distances are compared in its plane.
            endpoint.z = transform.position.z;
            possibleEnds.Add(endpoint);
        }

        Vector3 closestEnd = possibleEnds[0];

        foreach (Vector3 p in possibleEnds)
        {
            if (Vector3.Distance(steelPos, p) < Vector3.Distance(steelPos, closestEnd))
                closestEnd = p;
        }

        // An end left of the start marks the steel for a 180-degree x rotation in TransformSteel.
        if (closestEnd.x < steelPos.x)
            flipSteel = true;

        steelSprite = steel.GetComponent<Sprite>();
        steelAttachPoint = closestEnd;
        steelSize = steelSprite.width;
        TransformSteel();
    }

    /// <summary>
    /// Stretches the steel so its width covers the gap plus 10: distance 190 and width 50 give
    /// scale 4, so the width becomes 200.
    /// </summary>
    void TransformSteel()
    {
        float dist = Vector3.Distance(steelPos, steelAttachPoint) + 10;
        float scale = dist/steelSize;

        // Resets scale so the stretch comes only from the sprite size.
        steel.transform.localScale = Vector3.one;
        steel.transform.eulerAngles = Vector3.forward *
            MathUtils.AbsoluteAngleBetween(Vector3.right, (steelPos - steelAttachPoint).normalized);

        if (flipSteel) steel.transform.Rotate(180, 0, 0);

        Sprite sprite = steel.GetComponent<Sprite>();
        sprite.SetSize(sprite.width * scale, sprite.height * scale);
        sprite.offset *= scale;
    }

    void GetSwing()
    {
    }

    /// <summary>
    /// Any collider entering the trigger notifies the Swing; other is not checked.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (!swing)
            swing = FindObjectOfType(typeof (Swing)) as Swing;

        if (!swing)
            return;
		
        swing.EnterFunnel(this);
    }

    void OnTriggerExit(Collider other)
    {
        if (!swing)
            swing = FindObjectOfType(typeof (Swing)) as Swing;

        if (!swing)
            return;

        swing.ExitFunnel(this);
    }

    void OnTriggerStay(Collider other)
    {
        if (!swing)
            swing = FindObjectOfType(typeof (Swing)) as Swing;

        if (!swing)
            return;

        swing.TryEnterFunnel(this);
    }

    /// <summary>
    /// Draws the funnel's extent as a 100-wide box in its rotation, independent of what Start
    /// builds.
    /// </summary>
    void OnDrawGizmos()
    {
        Vector3 size = new Vector3(100, 239 * sections, 100);
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        Gizmos.DrawWireCube(Vector3.zero, size);
    }
}
