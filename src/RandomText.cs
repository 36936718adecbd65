using UnityEngine;

/// <summary>
/// Rebuilds the TextSprite every frame and shows a live mesh count.
/// </summary>
public class RandomText : MonoBehaviour 
{
	private TextSprite ts;
	// Use this for initialization
	void Start () 
	{
		ts = GetComponent<TextSprite>();
	}
	
	// Update is called once per frame
	void Update () 
	{
			// Clear then Init regenerates the sprite each frame; it needs a TextSprite on the same
			// object or this throws.
			ts.Clear();
		
			ts.Init();
	}
	
	void OnGUI()
	{
		GUILayout.Label("Meshes " + GameObject.FindObjectsOfType(typeof(Mesh)).Length);
	}
}
