/*
 * Rebuilds a textured strip mesh every LateUpdate between the bottom pair and the top pair of
 * corner transforms, so the strip follows them as they move. Draw splits the strip into rows by
 * length, pinches both sides toward the middle, sags it along a cosh curve and bends it in while
 * slack is on, ping-pongs the texture's v coordinate, and writes the result into one of the two
 * meshes it owns. SetLength, SetTipPosition and SetBasePosition move the Tip and Base children;
 * Hide and Show switch all child renderers together with the component.
 */
using UnityEngine;


[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class RenderableLine : MonoBehaviour 
{
	#region references
	protected Mesh mesh;
	protected Mesh secondMesh;
	protected MeshFilter meshFilter;
	protected MeshRenderer meshRenderer;
	protected Renderer[] renderers;
	
	public Transform botLeft;
	public Transform botRight;
	public Transform topLeft;
	public Transform topRight;
	
	public Transform Tip;
	public Transform Base;
	
	public Transform mTransform;
	#endregion
	
	#region public properties
	public float slackPower = 10;
	public bool hideOnStart = true;
	
	public float width = 1;
	public float height = 1;
	
	//how many times apread the slices apply in UV texture space
	public int uvSubdivisions = 4;
	
	//the size of the original texture
	public float totalWidth = 1;
	public float totalHeight = 1;
	#endregion
	
	#region private members
	private Vector3 baseLocalPosition;
	protected bool hidden;
	public bool isVisible
	{
		get
		{
			return !hidden;
		}
	}
	
	public bool DEBUG=false;
	private int previousPolys = -1; //amount of polys the line is currently build out of
	
	protected Vector3 tipRoot; //used for when the top vertices move
	internal float length;

	private Vector3[] vertices;
	private Vector2[] uv;
	private Vector3[] normals;
	private Color[] colors;
	private int[] triangles;
	private float uvY;
	/// <summary>
	/// Chooses which of the two meshes Draw fills in a frame.
	/// </summary>
	private bool ping;

	#endregion
	
	#region slack
	
	public enum SlackType{NORMAL,LEFT,RIGHT};
	
	public SlackType slackType;
	
	private bool shouldSlack = false;
	public bool ShouldSlack{
		get{return shouldSlack;}
		// Setting the flag restarts the one-second ramp in LateUpdate that lets the sag grow from
		// none to full.
		set{shouldSlack = value; //reset timer
			slackTimer = 0;}
	}
	private float slackTimer = 0;
	
	
	//
	//left/right bend in (x) direction
	//
	public float left=0,bottom=0;
	public float bendIn=0;
	
	#endregion
	
	void Awake()
	{
		// Replaces bottom with totalHeight minus its set value, so the v offset used in Draw is
		// measured from the other edge; this must happen only once.
		bottom = totalHeight - bottom;
		
		meshRenderer = GetComponent<MeshRenderer>();
		meshFilter = GetComponent<MeshFilter>();
		// Reading meshFilter.mesh gives this component its own mesh instance, which OnDestroy
		// destroys along with secondMesh.
		mesh = meshFilter.mesh;
		if(mesh == null)
		{
			mesh = new Mesh();
		}
		
		if(secondMesh == null)
			secondMesh = new Mesh();
		
		
		meshFilter.mesh = mesh;
		
		if(Tip)
		{
			tipRoot = Tip.localPosition;
		}
		else
		{
			tipRoot = Vector3.zero;	
		}
		
		renderers = GetComponentsInChildren<Renderer>();
		
		// Hide walks renderers, so it has to come after they are collected above.
		if(hideOnStart)
		{
			Hide ();
		}
		
		if(Base)
		{
			baseLocalPosition = Base.transform.localPosition;
		}
			
		mTransform = transform;
    }
	
	void OnDestroy()
	{
		DestroyImmediate(mesh);
		DestroyImmediate(secondMesh);
	}
	
	public void SetLength(float length)
	{
		// Tip moves along the local up axis from the position it had in Awake.
		Tip.localPosition = tipRoot + length* Vector3.up;
		this.length = length;
	}
	
	public void SetTipPosition(Vector3 newPos)
	{
		// Turns about z by the angle MathUtils.AbsoluteAngleBetween gives between the direction to
		// newPos and the current up, negated when the y Euler angle is 0, then stretches the tip
		// to the distance.
		transform.Rotate(0,0,MathUtils.AbsoluteAngleBetween((newPos-transform.position).normalized,transform.up)*(transform.rotation.eulerAngles.y ==0?-1:1));
		SetLength(Vector3.Distance(transform.position,newPos));
	}
	
	public void SetBasePosition( Vector3 newPos)
	{
		Vector3 newLocalPos = newPos;
		newLocalPos.z = transform.position.z;
		
		// Base is offset from its Awake position by newPos, with z replaced by this object's world
		// z.
		Base.localPosition = baseLocalPosition - newLocalPos;
	}

	void LateUpdate()
	{
		// slackTimer grows by the frame time and stops at 1, so the sag reaches full strength
		// after one second.
		if(shouldSlack)
		slackTimer = Mathf.Clamp01(slackTimer + Time.deltaTime);
		
		Draw();
    }
	
	
	void Draw()
	{
		#region Poly Calculations
		//subdivinding the polygon (1 subdiv = 2 triangles) based on distance
		Vector3 botMidPoint = (botLeft.position + botRight.position)*0.5f;
		Vector3 topMidPoint = (topLeft.position + topRight.position)*0.5f;
		
		// One row per 10 units between the edge midpoints, at least one: a distance of 35 gives 3
		// quads and 8 vertices.
		int polyAmount = (int)(Vector3.Distance(topMidPoint,botMidPoint)*0.1f);
		
		if(polyAmount<1)
		{
			polyAmount=1;
		}
		
		float pHalf = (float)polyAmount*0.5f;
		float pHalfPow = Mathf.Pow(pHalf,2);
		int verticeAmount = polyAmount*2 + 2;
		#endregion
		
		#region reinittin
		
		//regenerating vertex arrays on polyAmount change
		if(previousPolys != polyAmount)
		{
			// Arrays are rebuilt only when the row count changes, so a steady length reuses them
			// each frame.
			vertices = new Vector3[verticeAmount];
			uv = new Vector2[verticeAmount];
			normals = new Vector3[verticeAmount];
			colors = new Color[verticeAmount];
			// polyAmount + 1 rows of two vertices give polyAmount quads.
			triangles = new int[polyAmount*2*3];
			
			previousPolys = polyAmount;
		}
		#endregion
		
		#region fill
		
		Vector3 botLeftPos = botLeft.position;
		Vector3 botRightPos = botRight.position;
		
		Vector3 topLeftPos = topLeft.position;
		Vector3 topRightPos = topRight.position;
		
		Vector3 vertLeftStep = (topLeftPos - botLeftPos)/(float)polyAmount;
		Vector3 vertRightStep = (topRightPos - botRightPos)/(float)polyAmount;
		
		
		Vector3 transformRight = transform.right;
		
		
		float heightMult = 1/pHalfPow;
		
		#region slacking
		
		float slackDenominator =0;
		float slackNumerator = 0;
		if(shouldSlack)
		{
			float xWeight = 0.5f;
			float yWeight = 1;
			
			Vector3 vertical = Vector3.up;
			
			//vec = vert left bot - vert left top
			Vector3 vec =botLeftPos 
						- topLeftPos;
			
			// The catenary constant a goes from 0.5 for a horizontal strip to 1 for a vertical
			// one; a smaller a gives a deeper sag.
			slackDenominator = Mathf.Lerp(xWeight,yWeight,Mathf.Pow(Mathf.Abs(Vector3.Dot(vertical,vec.normalized)),2));
			
			// Subtracting a·cosh(1/a) puts the catenary at 0 at both ends, so only the middle
			// drops.
			slackNumerator = slackDenominator*MathUtils.Cosh(-1/slackDenominator);
		}
		#endregion
		
		#region uv
		
		uvY = 0;
		int sign=1;
		
		#endregion
		
		if(DEBUG)
		{
			print ("WTF"+Time.time);
			
			Debug.Break();
		}
		
		//fill vertices, uv, colors, normals
		for (int i = 0; i <= polyAmount; i++)
		{
			#region vertices
			Vector3 vertLeft = botLeftPos + vertLeftStep* i;
			Vector3 vertRight = botRightPos + vertRightStep* i;
			Vector3 vertLeftNext = botLeftPos + vertLeftStep* (i+1);
			Vector3 vertRightNext = botRightPos + vertRightStep* (i+1);
			
			// A parabola that is 0 at both ends and polyAmount·0.1 at the middle row, capped at 3;
			// for polyAmount 4 the rows get 0, 0.3, 0.4, 0.3, 0.
			float distLeft = (-Mathf.Pow(i-pHalf,2) + pHalfPow) * heightMult*polyAmount*0.1f;
			float distRight = (-Mathf.Pow(i+1-pHalf,2) + pHalfPow) * heightMult*polyAmount*0.1f;
			
			//cap max amnt
			if(distLeft>3)
				distLeft = 3;
			if(distRight>3)
				distRight = 3;
			
			//height factoring
			vertLeft += transformRight * (distLeft);
			vertLeftNext += transformRight * (distRight);
			
			// Left vertices move along transform.right and right vertices against it, so the strip
			// narrows toward its middle.
			vertRight += -transformRight * (distLeft);
			vertRightNext += -transformRight*(distRight);
			
			//slack factoring
			if(shouldSlack)
			{
				
				// Runs from 0 at the first row to 1 at the last.
				float invIter1 = i*(1f/polyAmount);
				
				// The catenary a·cosh(x/a) - a·cosh(1/a) for x from -1 to 1, eased in by
				// slackTimer; with a = 1 the middle drops about 0.54, and times slackPower 10 that
				// is about 5.4 units.
				float yOffsetFloat = Mathf.Lerp(0,slackDenominator*MathUtils.Cosh((invIter1*2-1)/slackDenominator)-slackNumerator,slackTimer);
				vertLeft.y += yOffsetFloat*slackPower;
				vertRight.y += yOffsetFloat*slackPower;
				
				//bend in
				vertLeft.x += bendIn*Mathf.Sin((float)i/(float)polyAmount*Mathf.PI);
				// bendIn moves both sides inward along x, most at the middle row and not at all at
				// the ends.
				vertRight.x -= bendIn*Mathf.Sin((float)i/(float)polyAmount*Mathf.PI);

			}
			
			// Vertices are stored in this object's local space; mTransform is set at the end of
			// Awake.
			vertices[i*2] = mTransform.InverseTransformPoint(vertLeft);
			vertices[i*2+1] = mTransform.InverseTransformPoint(vertRight);
			#endregion
			
			#region uv
			
			//trapped in some kind of modulated wave
			
			uvY += 1f/ uvSubdivisions* sign;
			
			// uvY rises and falls by 1/uvSubdivisions per row, turning at 1 and 0; with 4 it runs
			// 0.25, 0.5, 0.75, 1, 0.75 and so on, so the texture repeats mirrored along the strip.
			if(uvY >=1 || uvY <=0 )
			{
				sign*=-1;
			}
			
			// v maps uvY into the height region that starts at bottom; u spans left to left +
			// width, both normalized by the texture size.
			uv[i*2].y = uv[i*2+1].y  = (bottom+uvY* height)/totalHeight;
			uv[i*2].x = left/totalWidth;
			uv[i*2+1].x = (left+width)/totalWidth;
			
			#endregion
			
			normals[i*2] = normals[i*2+1] = -Vector3.forward;
			colors[i*2] = colors[i*2+1] = Color.white;
		}
		
		//fill triangles
		for (int i = 0; i < triangles.Length/6; i++)
		{
		
			// Row i holds vertices 2i (left) and 2i+1 (right); each quad up to row i+1 is split
			// into triangles (2i, 2i+3, 2i+1) and (2i, 2i+2, 2i+3).
			triangles[i*6]  = i*2;
			triangles[i*6+1]= (i)*2+3;
			triangles[i*6+2]= (i)*2+1;
		
			triangles[i*6+3]= i*2;
			triangles[i*6+4]= (i)*2+2;
			triangles[i*6+5]= (i)*2+3;
		}
		#endregion
		
		#region assigning to mesh
		
		if(!ping)
		{
			// Clearing first matters because the vertex count can change between frames, and the
			// old triangles could point past the new vertices.
			secondMesh.Clear();
			secondMesh.vertices = vertices;
			secondMesh.uv = uv;
			secondMesh.normals = normals;
			secondMesh.colors = colors;
			secondMesh.triangles = triangles;
				
			meshFilter.mesh = secondMesh;
			
			ping = false;
		}
		else
		{
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.normals = normals;
			mesh.colors = colors;
			mesh.triangles = triangles;
				
			meshFilter.mesh = mesh;
			
			ping = true;
		}
	
		#endregion
	}
	
	public virtual void Hide()
	{
		foreach (Renderer r in renderers)
		{
			r.enabled = false;	
		}
		hidden = true;
		meshRenderer.enabled = false;
		
		// Disabling the component also stops LateUpdate, so no mesh is built while hidden.
		enabled = false;
	}
	
	public virtual void Show()
	{
		foreach (Renderer r in renderers)
		{
			r.enabled = true;	
		}
		meshRenderer.enabled = true;
		
		hidden = false;
		enabled = true;
	}
}
