/*
 * Builds a quad facing -z for one cell of a 64-pixel grid in a 512 by 896 texture, keeping two
 * identical meshes so that color changes can alternate between them. setUV picks the cell, and
 * initialize builds both meshes from the current width, scale, ratio and UV. SetColor then
 * recolors the hidden mesh and swaps it in. Both meshes are destroyed with the component.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class FontRect : MonoBehaviour 
{
	public enum GroundColor
	{
		Default,
		NUM_COLORS
	}	
	
	private float uvXSize;
	private float uvYSize;
	private float uvXCorrection;
	private float uvYCorrection;
	private float uvX;
	private float uvY;
	
	private float textureWidth = 512.0f;
    private float textureHeight = 896.0f;
    private float uvPixelSize = 64.0f;
    
    
	
	Mesh mesh;
	Mesh secondMesh;
	MeshFilter meshFilter;
		
	private float width = 64.0F;
	private float height = 64.0F;
	
	public Color color = Color.white;
				
	public float ScaleRatio = 1.0F;
	
	// Use this for initialization
	void Awake() 
	{
		// 64 / 512 gives 0.125 in u and 64 / 896 about 0.0714 in v per cell.
		uvXSize = uvPixelSize / textureWidth;
        uvYSize = uvPixelSize / textureHeight;
		uvXCorrection = 0.0f;
		uvYCorrection = 0.0f;
	}
	
	void OnDestroy()
	{		
		Destroy(mesh);
		mesh = null;
		Destroy(secondMesh);
		secondMesh = null;
	}
	
	public void initialize()
	{
		ConstructMesh();
	}
	
	public void setUV(int xPos,int yPos)
	{
		//Setup the UV
		//Flipping the y direction because the uv/texture coords are flipped
		uvX = xPos * uvXSize;
		// Rows count downward: yPos 2 gives uvY about -0.143, and the cell spans from uvY -
		// uvYSize up to uvY.
		uvY = yPos * -uvYSize;
	}
	
	/// <summary>
	/// UVs are baked in here, so setUV must be called before initialize.
	/// </summary>
	void ConstructMesh()
	{
		//Setup the mesh stuff
		mesh = GetComponent<MeshFilter>().sharedMesh;
		if (mesh == null)
		{
			mesh = new Mesh();
		}
				
		if (secondMesh == null)
		{
			secondMesh = new Mesh();
		}
		
		// Offsets are built along world axes and converted to local space, so the quad starts
		// world-aligned; width 64, x scale 0.5 and ratio 1 give a 16-unit half width.
		Vector3 half_right_vector = width * transform.localScale.x * ScaleRatio
									* 0.5F *Vector3.right;
		Vector3 half_up_vector = height * transform.localScale.y * ScaleRatio
                                     * 0.5F * Vector3.up;
		Vector3[] new_verts = new Vector3[]
        {
        	transform.InverseTransformPoint(transform.position-half_right_vector-half_up_vector),
			transform.InverseTransformPoint(transform.position+half_right_vector-half_up_vector),
			transform.InverseTransformPoint(transform.position+half_right_vector+half_up_vector),
			transform.InverseTransformPoint(transform.position-half_right_vector+half_up_vector)
        };
		// Vertices run BL, BR, TR, TL; both triangles are clockwise seen from -z, matching the
		// -forward normals.
		int[] new_tris = new int[]
        {
                0, 3, 1, 1, 3, 2
        };
        Vector2[] new_uvs = new Vector2[] 
        { 
				new Vector2(uvX + uvXCorrection, uvY - uvYSize + uvYCorrection),
				new Vector2(uvX + uvXSize - uvXCorrection, uvY - uvYSize + uvYCorrection),
				new Vector2(uvX + uvXSize - uvXCorrection, uvY - uvYCorrection),
				new Vector2(uvX + uvXCorrection, uvY - uvYCorrection) 
		};
        Color[] new_colors = new Color[] { Color.white, Color.white, Color.white, Color.white };
        Vector3[] new_normals = new Vector3[]
        {
                -Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward
        };

        mesh.vertices = new_verts;
        mesh.triangles = new_tris;
        mesh.uv = new_uvs;
        mesh.colors = new_colors;
        mesh.normals = new_normals;
		
		secondMesh.vertices = new_verts; 
        secondMesh.triangles = new_tris; 
        secondMesh.uv = new_uvs; 
        secondMesh.colors = new_colors; 
        secondMesh.normals = new_normals;
		
		meshFilter = GetComponent<MeshFilter>();
        meshFilter.sharedMesh = mesh;
	}
	
	bool ping;
	
	public void SetColor( Color vertexColor )
	{
		// Reads colors from the mesh on show, writes them to the other mesh and swaps the filter
		// to it, flipping ping each call; ConstructMesh must run first.
		Color[] cols = ping ? secondMesh.colors : mesh.colors;
		
		for( int i = 0; i<cols.Length; i++ )
		{
			cols[i] = vertexColor;
		}
		
		if( ping )
		{
			mesh.colors = cols;
			
			meshFilter.sharedMesh = mesh;

			ping = false;
		}
		else
		{
			secondMesh.colors = cols;
			
			meshFilter.sharedMesh = secondMesh;
			
			ping = true;
		}
	}
}
