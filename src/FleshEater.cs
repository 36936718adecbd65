/*
 * Init, given the owning AnchorPoint, tints the open and close sprites by its color and builds a
 * rotating radius sprite sized to the trigger sphere; it must run before Start, whose color check
 * reads anchor and initialSize. Start closes the mouth, hides the tongue and polls for a
 * Chameleon, then follows its color changes. A matching color makes the radius sprite opaque and
 * attaches within size; any other color dims it to 0.35. Flip mirrors tracked children from
 * positions saved in Init.
 */
using UnityEngine;
using System.Collections.Generic;


public class FleshEater : MonoBehaviour {
	
	public AnchorPoint anchor;
	public GameObject open;
	public GameObject close;
	public List<Color> colors;
	public UnityEngine.Object radiusSpriteObject;
	
	public float size = 1.0f;
	private float initialSize;
	
	private List<Sprite> radialSprites = new List<Sprite>();
	
	private SphereCollider sphereCollider;
	/// <summary>
	/// Fetched lazily so Init works even when it runs before Start sets the field.
	/// </summary>
	private SphereCollider mSphereCollider
	{
		get 
		{ 
			if (sphereCollider == null)	
			{
				sphereCollider = GetComponent<SphereCollider>();
			}
			return sphereCollider;
		}
	}
	
	public RenderableLine tongue;
	
	private GameObject go;
	
	void Start()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		sphereCollider = GetComponent<SphereCollider>();
		
		Close();
		
		CheckForPlayer();
		
		tongue.Hide();
	}
	
	Chameleon player;
	
	void CheckForPlayer()
	{
		player = FindObjectOfType( typeof(Chameleon) ) as Chameleon;
		
		if( player )
		{ 
			player.changedColor += PlayerChangedColor;
			PlayerChangedColor( player.currentColor );
		}
		else
		{
			// Retries every 0.5 s until a Chameleon exists; the handler is added once, when one is
			// found.
			Invoke( "CheckForPlayer", 0.5f );
		}
	}
	
	void PlayerChangedColor( GroundRect.GroundColor newColor )
	{
		if( newColor == anchor.color )
		{
			if( radialSpriteAlpha != 1 )
			{
				radialSpriteAlpha = 1f;
				// Passing the full size resets the tint to white; a size above initialSize would
				// throw.
				UpdateRadialSprites( size );
			}
			
			// Distance is checked here, so switching to the matching color while already inside
			// attaches without a new trigger entry.
			if( Vector3.Distance( player.transform.position, transform.position ) < size )
			{
				anchor.AutoAttach();
			}
		}
		else
		{
			if( radialSpriteAlpha != 0.35f )
			{
				radialSpriteAlpha = 0.35f;
				UpdateRadialSprites( size );
			}
		}
	}
	
	public Transform[] toTrack;
	public bool[] rotateAsWell;
	Vector3[] unFlippedPositions;
	
	public bool Flipped;
	
	public void Flip()
	{
		if( toTrack == null )
			return;
		
		Flipped = !Flipped;
		
		for( int i=0; i<toTrack.Length; i++ )
		{
			if( rotateAsWell[i] )
				toTrack[i].localRotation = Quaternion.Euler( 0, Flipped ? 180 : 0, 0 );
			
			Vector3 pos = toTrack[i].localPosition;
			// Mirrors from the saved positions rather than the current ones, so repeated flips
			// don't accumulate; rotateAsWell must be at least as long as toTrack.
			pos.x = unFlippedPositions[i].x * (Flipped ? -1 : 1);
			pos.z = unFlippedPositions[i].z * (Flipped ? -1 : 1);
			toTrack[i].localPosition = pos;
		}
	}
	
	public void Init( AnchorPoint parent )
	{
		if( toTrack != null )
		{
			unFlippedPositions = new Vector3[toTrack.Length];
			for( int i=0; i<toTrack.Length; i++ )
			{
				unFlippedPositions[i] = toTrack[i].localPosition;
			}
		}
		
		anchor = parent;
		
		//Get the sprites, and set their color according to the color from the prefab
		int curColor = (int)parent.GetColor;
		// The color index must fall inside colors: enum value 2 needs at least three entries.
		if (colors.Count <= curColor)
		{
			throw new UnityException("Unrecognized color");
		}
		open.GetComponent<Sprite>().SetColor(colors[curColor]);
		close.GetComponent<Sprite>().SetColor(colors[curColor]);
		
	
			
		//Deal with the radial sprites
		if (radiusSpriteObject != null)
		{
			mSphereCollider.radius = size;
			float radius = size;
			// initialSize caps later UpdateRadialSprites calls; if it stays 0, any positive radius
			// throws.
			initialSize = size;
			go = new GameObject("radial_sprites");
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			//Instantiate the radial sprites as children of the above object
			const int num_visuals = 1;
			for (int i = 0; i < num_visuals; ++i)
			{
				float rads = i * ((Mathf.PI * 2.0f) / num_visuals);
				Sprite go_sprite = ((GameObject)Instantiate(radiusSpriteObject)).GetComponent<Sprite>();
				
				// The diameter is twice the collider radius, so the sprite outlines the trigger
				// sphere.
				go_sprite.SetSize(radius * 2.0f, radius * 2.0f);
				go_sprite.dynamic = true;
				
				go_sprite.transform.parent = go.transform;
				go_sprite.transform.localPosition = Vector3.zero;
				
				radialSprites.Add(go_sprite);
			}
		}
	}
	
	public void UpdateRadialSprites(float radius)
	{							
		if (radius > initialSize)
		{
			throw new UnityException("Can't increase radius, if you want this make it yourself. Problem?");
		}
		foreach (Sprite go_sprite in radialSprites)
		{
			//Pulse the sprites colors!
			Color colortolerp = Color.Lerp(Color.white, Color.red, 1.0f - (radius / initialSize));
			colortolerp.a = radialSpriteAlpha;
			go_sprite.SetColor(colortolerp);
			go_sprite.SetSize(radius * 2.0f, radius * 2.0f);	
		}
		mSphereCollider.radius = radius;
	}
		
	public void HideRadialSprites()
	{
		for (int i = 0; i < radialSprites.Count; ++i)
		{
			radialSprites[i].active = false;
		}
	}
	
	float radialSpriteAlpha = 1f;
	
	void Update()
	{
		if (go)
			go.transform.Rotate(0, 0, Time.deltaTime * 5);
	}
	
	public void Open()
	{
		open.SetActiveRecursively(true);
		close.SetActiveRecursively(false);
	}
	
	public void Close()
	{
		open.SetActiveRecursively(false);
		close.SetActiveRecursively(true);
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Any collider entering the sphere attaches, whatever the player's color.
		anchor.AutoAttach();
	}
}
