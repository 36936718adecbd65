/*
 * Sets the chameleon's colour by writing hue, saturation and value floats to its material's
 * shader, and animates the change between colours. SetColor(GroundColor) maps a ground colour to
 * one of five HSV constants and calls the HSV overload. It then records the colour, raises
 * changedColor and counts changes up to 100. The HSV overload stores the target, and ApplyColor
 * pushes it only when no transition is running, moving the old target into the _Old properties and
 * restarting _VerticalBleed. Update advances _VerticalBleed to 1 over one second. Start detects
 * the graphics version, which decides whether Update keeps calling ApplyColor.
 */
using System;
using System.Collections;
using UnityEngine;

public class Chameleon : MonoBehaviour {
	
	
	public delegate void ColorEvent(GroundRect.GroundColor newColor);

	/// <summary>
	/// Set only by the GroundColor overload of SetColor, after the shader values change and before
	/// changedColor fires.
	/// </summary>
	internal GroundRect.GroundColor currentColor;

	
	public ColorEvent changedColor;
	
	
	public static Chameleon singleton;
	
	
	void Awake()
	{
		singleton = this;
	}
	
	Texture2D		chamTex;
	
	string			oglversion;
	int				dot;
	int				major;
	
	Color[]			colors;
	Color[]			yellow;
	Color[]			blue;
	Color[]			purple;
	Color[]			red;
	
	static bool 	YES		= true;
	
	float 			hueShift;
	float			_v;
	float			_s;
	
	/// <summary>
	/// Each vector holds hue, saturation and value in x, y and z, the three arguments passed to
	/// SetColor.
	/// </summary>
	public static Vector3 YELLOW		= new Vector3(0.06f ,3.17f, 1.0f);
	public static Vector3 PURPLE		= new Vector3(0.45f ,1.2f, 1.0f);
	public static Vector3 BLUE			= new Vector3(0.62f ,1.0f, 1.0f);
	public static Vector3 RED			= new Vector3(0.19f ,2.5f, 1.0f);
	public static Vector3 GREEN			= new Vector3(0.0f ,1.0f, 1.0f);
	
	/// <summary>
	/// Count of colour changes, loaded per player in Start and capped at 100 by SetColor; -1 is
	/// treated as 0.
	/// </summary>
	public static int colorChanges = 0;
	
	public static bool colorAchievementChanged = false;
	
	
	private Material		material;
	private PackedSprite 	sprite;
	private Timer			squint;
	// the timer to give us random color changes.
	private Timer			randomColor;
	private Swing			swingScript;
	private Tongue			tongue;
	
	private float desiredHue;
	private float desiredS;
	private float desiredV;
	
	void Squint ()
	{
		sprite.PlayAnim("Squint");
	}
	
	void ShootTongue ()
	{
		sprite.PlayAnim("Lick");
		sprite.SetAnimFrameDelegate(TongueUpdate);
	}
	
	void ChangeColor()
	{
		// Picks one of the five colour constants with equal chance and passes its components to
		// SetColor.
		int randomNum = UnityEngine.Random.Range(0, 5); // gets a random int that's 0, 1, 2, 3, or 4
		float H = 0;
		float S = 1;
		float V = 1;
		
		switch(randomNum)
		{
		case 0:	
			H = YELLOW.x;
			S = YELLOW.y;
			V = YELLOW.z;
			break;
		case 1:
			H = GREEN.x;
			S = GREEN.y;
			V = GREEN.z;
			break;
		case 2:
			H = BLUE.x;
			S = BLUE.y;
			V = BLUE.z;
			break;
		case 3:
			H = RED.x;
			S = RED.y;
			V = RED.z;
			break;
		case 4:
			H = PURPLE.x;
			S = PURPLE.y;
			V = PURPLE.z;
			break;
		}
		
		SetColor(H, S, V);
	}
	
	void TongueUpdate(SpriteBase sprite, int frame)
	{
		// Frame 10 of the lick animation is when the tongue object is shown.
		if(frame == 10)
		{
			tongue.Show();	
		}
	}
	
	void Start () 
	{
		if(P31Prefs.HasKey("ColorChanges" + GameCenterBinding.playerAlias()))
		{
			colorChanges = P31Prefs.getInt("ColorChanges" + GameCenterBinding.playerAlias());
		}
		
		colorAchievementChanged = false;
		swingScript = GetComponent<Swing>();
		tongue = GetComponentInChildren<Tongue>();
		if(YES)
		{
			YES = false;
		}
		
		sprite = GetComponentInChildren<PackedSprite>();
		// major stays 0 when the version string matches none of these tests. Update then never
		// calls ApplyColor, and ApplyColor does nothing when reached.
		oglversion = SystemInfo.graphicsDeviceVersion;
		// find out what OpenGL ES version this hardware / client supports:
		if(oglversion.Contains("MBXLite"))
		{
			// We're running OpenGL ES 1.0
			major = 1;
		}
		else if(oglversion.Contains("OpenGL"))
		{
			// The version digit is the character before the first dot, so a string such as OpenGL
			// ES 2.0 gives 2.
			dot = oglversion.IndexOf('.');
		          		// this only works for one-digit versions. But then again,
            			// OpenGLES2 has only one digit in the version.
			major = int.Parse(String.Empty + oglversion[dot-1]);
		}
		else if(oglversion.Contains("Direct3D"))
		{
			// For those devices that identify themselves as Direct3D. 
			major = 2; 
		}

		
		material = GetComponentInChildren<Renderer>().sharedMaterial;
		
		// note that material.mainTexture is a convenient alias of the below call
		chamTex = material.GetTexture("_MainTex") as Texture2D;
		
		if(major < 2) // Textures are slow to iterate through, avoid the call if possible.
		{
			// Pixel colours are read only when major is below 2.
			colors = chamTex.GetPixels();
		}
		
		hueShift = GREEN.x;
		_s = GREEN.y;
		_v = GREEN.z;
				
		desiredHue = hueShift;
		desiredS = _s;
		desiredV = _v;
		
		
		// The shader's current and _Old colour properties both start at the green constants, with
		// _VerticalBleed at 1.
		material.SetFloat("_VerticalBleed", 1.0f);
		material.SetFloat("_HueShift", desiredHue);		// Set initial color
		material.SetFloat("_S", desiredS);		// Set initial color
		material.SetFloat("_V", desiredV);		// Set initial color
		
		material.SetFloat("_OldHue", desiredHue);		// Set initial color
		material.SetFloat("_OldS", desiredS);		// Set initial color
		material.SetFloat("_OldV", desiredV);		// Set initial color
		
		mainRenderer = GetComponentInChildren<Renderer>();
	}
	
	private float blinkTimer = 3;
	
	private Vector3[] zeroVerts = new Vector3[] { new Vector3(0,0,0), new Vector3(0,0,0), new Vector3(0,0,0)};
	private int[] triArry = new int[] { 0,1,2 };
	
	private GameObject go;
	private Mesh m;
	
	
	
	private void CreateDummyMesh()
	{
		// Builds a degenerate triangle, all vertices at the origin, under the main camera, with
		// bounds of 20000 on each axis and the chameleon's own material.
		Material mat = GetComponentInChildren<Renderer>().sharedMaterial;
		
		m = new Mesh();
		m.vertices = zeroVerts;
		m.triangles = triArry;
		
		go = new GameObject("Inivisible Triangle");
		go.transform.parent = Camera.main.transform;
		go.AddComponent("MeshFilter");
		go.AddComponent("MeshRenderer");
		MeshFilter mf = go.GetComponent(typeof(MeshFilter)) as MeshFilter;
	
		m.bounds = new Bounds(Vector3.zero, new Vector3(20000, 20000, 20000));
		mf.mesh = m;
		MeshRenderer mr = go.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
		mr.bounds.SetMinMax(new Vector3(-10000, -10000, -10000), new Vector3(10000, 10000, 10000));
		mr.sharedMaterial = mat;
	}
	
	void iCloudUpdated (ArrayList list)
	{
		
	
	}
	
	private Renderer mainRenderer;
	
	#region Color Change Globals 
	private float changeColorTime = 1;
	#endregion
	
	
	
	private void Update()
	{

		// changeColorTime climbs from 0 to 1 over one second and is written to _VerticalBleed.
		// ApplyColor starts a new change only once the clamp has brought it exactly to 1.
		if(changeColorTime < 1 )
		{
			changeColorTime = Mathf.Clamp01(changeColorTime + Time.deltaTime);
			material.SetFloat("_VerticalBleed", changeColorTime);
		}
		
		
		// Calling ApplyColor every frame applies a hue set during a running transition as soon as
		// that transition ends.
		if(major >= 2)
		{
			ApplyColor();
		}

	}
	
	private void AddHue(float amount)
	{
		// Wraps the hue: 0.9 plus 0.3 gives 1.2, which becomes 0.2. Only one wrap is made per
		// call.
		hueShift += amount;
		
		if(hueShift > 1.0f)
		{
			hueShift -= 1.0f;
		}
		else if (hueShift < 0.0f)
		{
			hueShift += 1.0f;
		}
	}
	
	internal void SetColor(float H, float S, float V)
	{
		// Only the hue is compared, so a call with the current hue but other S or V is ignored.
		// The five constants all have distinct hues.
		if(hueShift == H)
		{
			return;
		}
		
		// Swing is told about the change before the new values are stored.
		swingScript.ChangedColor();	
		
		hueShift = H;
		_s = S;
		_v = V;
			
		ApplyColor();
	}
	
	internal void SetColor(GroundRect.GroundColor color)
	{
		// Taking the colour already shown is no change: no event and no count.
		if(color == currentColor)
		{
			return;
		}
		
		switch (color)
		{
			case GroundRect.GroundColor.Blue :
					SetColor(BLUE.x, BLUE.y, BLUE.z);
					break;
			case GroundRect.GroundColor.Green :
					SetColor(GREEN.x, GREEN.y, GREEN.z);
					break;
			case GroundRect.GroundColor.Magenta :
					SetColor(PURPLE.x, PURPLE.y, PURPLE.z);
					break;
			case GroundRect.GroundColor.Red :
					SetColor(RED.x, RED.y, RED.z);
					break;
			case GroundRect.GroundColor.Yellow :
					SetColor(YELLOW.x, YELLOW.y, YELLOW.z);
					break;
		}
		
		currentColor = color;
		
		if(changedColor != null)
		{
			changedColor(currentColor);
		}
		
		if(colorChanges == -1)
		{
			colorChanges = 0;
		}

		// The count stops at 100, and colorAchievementChanged is raised only for counted changes.
		if(colorChanges < 100)
		{
			colorChanges++;
			colorAchievementChanged = true;
		}
	}
	
	private void ChangeToRandomColor()
	{
		ApplyColor();
	}
	
	private void ApplyColor()
	{
		// A new target reaches the shader only when major is above 1, no transition is running and
		// the hue differs. The previous target moves into the _Old properties and the blend
		// restarts from 0.
		if(major > 1 && changeColorTime == 1 && desiredHue != hueShift)
		{
			material.SetFloat("_OldHue", desiredHue);
			material.SetFloat("_OldS", desiredS);
			material.SetFloat("_OldV", desiredV);
			
			desiredHue = hueShift;
			desiredS = _s;
			desiredV = _v;
			
			
			changeColorTime = 0;
			material.SetFloat("_VerticalBleed", 0.0f);
			material.SetFloat("_HueShift", desiredHue);
			material.SetFloat("_S", desiredS);
			material.SetFloat("_V", desiredV);
		}
	}
	
	private Vector3 rgb_to_hsv_no_clip( Vector3 RGB)
	{
		Vector3 HSV = Vector3.zero;
	
		float minVal;
		float maxVal = Mathf.Max(RGB.x, RGB.y);
		minVal = Mathf.Min(RGB.x, RGB.y);
	
		maxVal = Mathf.Max(RGB.z, maxVal);
		minVal = Mathf.Min(RGB.z, minVal);
	
		HSV.z = maxVal;
		float delta = maxVal - minVal;
		// Pure red (1,0,0) gives max 1, min 0, delta 1, saturation 1, delVec (0.5, 0.67, 0.67) and
		// hue 0. Grey input has delta 0, so hue and saturation stay 0. On tied channels, later
		// checks overwrite earlier ones.
		if( delta > 0 )
		{
			HSV.y = (delta / HSV.z);
			Vector3 delVec = ( (Vector3.one * HSV.z) - RGB + Vector3.one * 3 * delta) / (6 * delta);
			if(RGB.x == HSV.z)
			{
				HSV.x = delVec.z - delVec.y;
			}
			if(RGB.y == HSV.z)
			{
				HSV.x = (1.0f/3.0f) + delVec.x - delVec.z;
			}
			if(RGB.z == HSV.z)
			{
				HSV.x = 2.0f/3.0f + delVec.y - delVec.x;	
			}
		}
	
		return HSV;
	}
	
	private Vector3 hsv_to_rgb(Vector3 HSV)
	{
		Vector3 RGB = Vector3.one * HSV.z;
	
		// h times 6 picks one of six hue sectors. HSV (0.5,1,1) gives h 3, sector 3, f 0, q 1 and
		// RGB (0,1,1). A hue of 1 gives sector 6, which falls to the default branch.
		float h = HSV.x * 6.0f;
		int i = (int)h;
		float f = HSV.z * (1 - HSV.y);
		float q = HSV.z * (1 - HSV.y * (h - Mathf.Floor(h)));
		float t = HSV.z * (1 - HSV.y * (1 - (h - Mathf.Floor(h))));
	
		switch(i)
		{
		case 0:
			RGB.x = HSV.z;
			RGB.y = t;
			RGB.z = f;
		break;
		case 1:
			RGB.x = q;
			RGB.y = HSV.z;
			RGB.z = f;
		break;
		case 2:
			RGB.x = f;
			RGB.y = HSV.z;
			RGB.z = t;
		break;
		case 3:
			RGB.x = f;
			RGB.y = q;
			RGB.z = HSV.z;
		break;
		case 4:
			RGB.x = t;
			RGB.y = f;
			RGB.z = HSV.z;
		break;
		default:		// case 5:
			RGB.x = HSV.z;
			RGB.y = f;
			RGB.z = q;
		break;
		}
	
		return RGB;
	}
	
	private Color TransformHSV(Color inColor, float H, float S, float V)
	{
	
	    // Mixes the channels with a matrix whose terms depend on the cosine and sine of H turns.
	    // At H 0 the cosine is 1 and the sine 0, leaving each channel almost unchanged.
	    float angle = Mathf.Cos(H * Mathf.PI * 2);
	    float angle2 = Mathf.Sin(H * Mathf.PI * 2);
	    Color outColor;
	    outColor.r = (.299f + .701f * angle + .168f * angle2) * inColor.r +
	        (.587f - .587f * angle + .330f * angle2) * inColor.g +
	        (.114f - .114f * angle - .497f * angle2) * inColor.b;
	    outColor.g = (.299f - .299f * angle - .328f * angle2) * inColor.r +
	        (.587f + .413f * angle + .035f * angle2) * inColor.g +
	        (.114f - .114f * angle + .292f * angle2) * inColor.b;
	    outColor.b = (.299f - .3f * angle + 1.25f * angle2) * inColor.r +
	        (.587f - .588f * angle - 1.05f * angle2) * inColor.g +
	        (.114f + .886f * angle - .203f * angle2) * inColor.b;
		outColor.a = inColor.a;
	
		return outColor;
	}

} // End Chameleon Class
