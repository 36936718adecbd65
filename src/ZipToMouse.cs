using UnityEngine;

/// <summary>
/// Shoots the tongue toward a click. A hit on layer 8 pulls the body toward the hit point, while
/// other rigidbodies get pushed away.
/// </summary>
public class ZipToMouse : MonoBehaviour
{
	
	bool mouseDown;
	float checkDist;
	float MAX_DIST = 300;
	float SPEED = 1500;
	Transform anchor;
	Vector3 launchDir = Vector3.right;
	
	Vector3 offset;
	
	GameObject dummy;
	
	bool launched = false;

	Transform tongueTransform;
	
	PackedSprite chamSprite;
	
	Tongue tongue;
	
	
	// Use this for initialization
	void Start ()
	{

		// Marks the hit point. It is parented to the anchor so it moves with the wall.
		dummy = new GameObject();

		tongueTransform = GetComponentInChildren<Tongue>().transform;
		tongue = GetComponentInChildren<Tongue>();
		
		chamSprite = GetComponent<PackedSprite>();
		
		// These override the field initialisers.
		MAX_DIST = 450;
		SPEED = 20e3f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		
		//once the tongue has been pulled back in, hide it
		if(tongue.isVisible && tongue.retracted)
		{
			chamSprite.SetAnimFrameDelegate(null);
			tongue.Hide();
		}

		// True only on the frame the button goes down.
		bool mousePress = mouseDown == false && Input.GetAxis("Fire1") > 0;
		mouseDown = Input.GetAxis("Fire1") > 0;

		if (mousePress)
		{
			//if we haven't hit anything, release the tongue
			if (launched == false)
			{
				//get the target
				launchDir = Camera.main.ScreenToWorldPoint(Input.mousePosition);

				//if we're outside the ground, don't fire
				if (launchDir.y > 0)
				{
					//set the z to be 0 for the direction
					launchDir.z = 0;

					// Turns the cursor point into a direction from the tongue.
					launchDir -= tongueTransform.position;

					//play the animation to launch the tongue
					ShootTongue();

					Debug.DrawLine(tongueTransform.position, tongueTransform.position + launchDir.normalized * checkDist);
				}
			}

				//otherwise retract the tongue
			else
			{
				// A press while attached lets go. A press while the tongue is still travelling
				// does nothing.
				if (anchor != null)
					{
						launched = false;
						checkDist = 0;
						anchor = null;
					}
				}
			}
		
		
		//if the tongue is launched and we don't have an anchor yet
		if(launched && anchor == null)
		{
			//increase the ray length based on the speed, up to the max distance
			float searchedDist = checkDist;
			checkDist = Mathf.Min(checkDist + Time.deltaTime * SPEED, MAX_DIST);

			//if we weren't at the max distance yet
			if(searchedDist < MAX_DIST)
			{
				//draw the ray
				Debug.DrawLine(tongueTransform.position, tongueTransform.position + launchDir.normalized * checkDist);

				//do the raycast
				RaycastHit hit;
				// At 60 fps the first frame reaches about 333 units and the second the full 450.
				if (Physics.Raycast(tongueTransform.position, launchDir.normalized, out hit, checkDist))
				{
					//if we've hit a wall
					if (hit.collider.gameObject.layer == 8)
					{
						//hang on the wall
						chamSprite.PlayAnim("Hang");

						//set up the anchor
						anchor = hit.collider.transform;
						dummy.transform.position = hit.point;
						dummy.transform.parent = anchor;

					}
					else if(hit.collider.rigidbody)
					{
						// Pushes the object with 500 along the tongue line, then resets the
						// tongue.
						hit.collider.rigidbody.AddForceAtPosition((hit.point - tongueTransform.position).normalized * 500, hit.point);
						launched =false;
						checkDist = 0;
					}
				}
			}

			//otherwise stop the tongue
			else
			{
				checkDist = 0;
				launched = false;
			}

		
		}

	}
	
	void FixedUpdate()
	{
		//zip towards the dummy
		if (anchor != null)
		{
			// No pull within 50 units of the hit point.
			if(Vector3.Distance(dummy.transform.position, tongueTransform.position) < 50) return;

			// The offset is multiplied by 10 and capped at 50, so the force on the body is at most
			// 5000.
			Vector3 dir = (dummy.transform.position - tongueTransform.position)*10f;

			if(dir.magnitude >50) dir = dir.normalized * 50;

			rigidbody.AddForce(dir*100f);
					
			//and then apply the force to the anchor object
			if(anchor.rigidbody.isKinematic == false)
				anchor.rigidbody.AddForceAtPosition(-dir, dummy.transform.position);
			
			Debug.DrawLine(tongueTransform.position, dummy.transform.position);
		}
	}
	
	void ShootTongue()
	{
		//play the right anim
		chamSprite.PlayAnim("Lick");
		
		//but set his event so we know when to start the tongue going
		chamSprite.SetAnimFrameDelegate(new SpriteBase.AnimFrameDelegate(TongueUpdate));
	}
	
	//really just launches the tongue
	void TongueUpdate(SpriteBase sprite, int frame)
	{
		// Launching waits for frame 10 of the Lick animation. Raycasting only starts once launched
		// is set here.
		if(frame == 10)
		{
			tongueTransform.rotation = Quaternion.identity;
			tongueTransform.Rotate(0, 0, MathUtils.AbsoluteAngleBetween(Vector3.up, launchDir));

			launched = true;
			
			//reveal our skinna tongue
			tongue.Show();
		}
	}
}
