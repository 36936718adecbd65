/*
 * Counts the loaded materials, textures and meshes (assets outside any scene included) and the
 * active game objects, refreshes those counts every 60th frame, and draws them with the screen
 * size as red on-screen labels.
 */
using UnityEngine;

public class Performance : MonoBehaviour 
{
	int materialCount=0;
	int textureCount=0;
	int gameobjectCount = 0;
	int meshCount = 0;
	
	void Start () 
	{
		// Keeps this component's object alive across scene loads, so counting goes on between
		// scenes.
		DontDestroyOnLoad (this);	
	}
	
	void Update () 
	{
		// The scans visit every object, so they run only on frames 60, 120 and so on; between
		// refreshes OnGUI shows the last counts, all zero before frame 60.
		if(Time.frameCount % 60 == 0)
		{
			UpdateStats();	
		}
	}
	
	void UpdateStats()
	{
		Object[] objects = Resources.FindObjectsOfTypeAll(typeof(Material));
		materialCount = objects.Length;
	    // Meshes are assets, which only the Resources call finds; the game object count takes the
	    // loaded, active game objects alone.
	    Object[] meshes = Resources.FindObjectsOfTypeAll(typeof(Mesh));
		textureCount = Resources.FindObjectsOfTypeAll(typeof(Texture2D)).Length;
		gameobjectCount =  GameObject.FindObjectsOfType(typeof(GameObject)).Length;
		meshCount = meshes.Length;
	}
	
	void OnGUI()
	{
		GUI.color = Color.red;
		GUILayout.Label("Screen: " + Screen.width+" / "+Screen.height);
		GUILayout.Label("Materials: " + materialCount);
		GUILayout.Label("Textures: " + textureCount);
		GUILayout.Label("GameObject: " + gameobjectCount);
		GUILayout.Label("Meshes: " + meshCount);		
		GUI.color = Color.white;
	}
	
}
