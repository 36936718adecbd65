using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A ribbon behind the body while trailActive: it keeps the body's recent positions (at most
/// maxPoints, none older than lifeTime) and builds a strip mesh through them, widest at the body and
/// thinning and fading towards the oldest point. Set inactive, it forgets them.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class TronTrail : MonoBehaviour
{
	public bool trailActive = false;
	
	/// <summary>
	/// The body followed; the parent when left empty, or this object when it has none.
	/// </summary>
	public Transform target;
	
	public int maxPoints = 16;
	public float minDistance = 8f;
	public float lifeTime = 0.35f;
	public float width = 12f;
	public Color color = Color.white;
	
	private List<Vector3> points = new List<Vector3>();
	private List<float> times = new List<float>();
	private Mesh mesh;
	private Transform mTransform;
	
	void Awake()
	{
		mTransform = transform;
		if (!target)
			target = mTransform.parent ? mTransform.parent : mTransform;
		
		mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;
	}
	
	void LateUpdate()
	{
		if (!trailActive)
		{
			if (points.Count > 0)
			{
				points.Clear();
				times.Clear();
				mesh.Clear();
			}
			return;
		}
		
		float now = Time.time;
		Vector3 position = target.position;
		// A new point once the body has moved minDistance from the last one.
		if (points.Count == 0 || Vector3.Distance(points[points.Count - 1], position) >= minDistance)
		{
			points.Add(position);
			times.Add(now);
		}
		
		while (points.Count > maxPoints || (points.Count > 1 && now - times[0] > lifeTime))
		{
			points.RemoveAt(0);
			times.RemoveAt(0);
		}
		
		BuildMesh();
	}
	
	private void BuildMesh()
	{
		mesh.Clear();
		int count = points.Count;
		if (count < 2)
			return;
		
		Vector3[] vertices = new Vector3[count * 2];
		Vector2[] uv = new Vector2[count * 2];
		Color[] colors = new Color[count * 2];
		int[] triangles = new int[(count - 1) * 6];
		
		for (int i = 0; i < count; i++)
		{
			// The side direction is square to the path through the neighbouring points.
			Vector3 along = points[Mathf.Min(i + 1, count - 1)] - points[Mathf.Max(i - 1, 0)];
			along.z = 0f;
			Vector3 side = along.magnitude > 0f ? new Vector3(-along.y, along.x, 0f) / along.magnitude : Vector3.up;
			
			// 0 at the oldest point, 1 at the body.
			float freshness = (float)i / (count - 1);
			Vector3 half = side * (width * 0.5f * freshness);
			
			vertices[i * 2] = mTransform.InverseTransformPoint(points[i] + half);
			vertices[i * 2 + 1] = mTransform.InverseTransformPoint(points[i] - half);
			uv[i * 2] = new Vector2(freshness, 0f);
			uv[i * 2 + 1] = new Vector2(freshness, 1f);
			Color c = color;
			c.a = color.a * freshness;
			colors[i * 2] = colors[i * 2 + 1] = c;
		}
		
		for (int i = 0; i < count - 1; i++)
		{
			triangles[i * 6] = i * 2;
			triangles[i * 6 + 1] = i * 2 + 2;
			triangles[i * 6 + 2] = i * 2 + 1;
			triangles[i * 6 + 3] = i * 2 + 1;
			triangles[i * 6 + 4] = i * 2 + 2;
			triangles[i * 6 + 5] = i * 2 + 3;
		}
		
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.colors = colors;
		mesh.triangles = triangles;
	}
	
	void OnDestroy()
	{
		if (mesh)
			Destroy(mesh);
	}
}
