/*
 * Assigns this object's renderer a sky material chosen by LevelLoader.currentTheme when it starts;
 * theme 0 gets the tropic sky, and any theme outside 0 to 3 throws.
 */
using UnityEngine;

public class LoadSkyMaterial : MonoBehaviour {

    private Material mat = null;

	// Use this for initialization
	void Start () {
	    switch(LevelLoader.currentTheme)
        {
            case 0:
                mat = Resources.Load("Materials/Sky Tropic") as Material;
                renderer.material = mat;
                break;
            case 1:
                mat = Resources.Load("Materials/Sky Mystic") as Material;
                renderer.material = mat;
                break;
            case 2:
                mat = Resources.Load("Materials/Sky Desert") as Material;
                renderer.material = mat;
                break;
            case 3:
                mat = Resources.Load("Materials/Sky Jungle") as Material;
                renderer.material = mat;
                break;
            default:
                throw new UnityException("NOT IMPLEMENTED");
        }   
	}
	
	void OnDestroy()
	{
	    mat = new Object() as Material;
	    mat = null;
	}
	
	public void Reset()
	{
	    // Reapplies the material for the current value of LevelLoader.currentTheme.
	    Start();
	}
}
