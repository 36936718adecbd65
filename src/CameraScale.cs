/*
 * Turns two-finger pinches and the mouse scroll wheel into a shared static zoom offset. Once the
 * offset passes 5, it asks the attached CameraFollow to zoom to its maximum and resets the offset
 * to 0. Nothing happens while the game is paused or a menu is open.
 */
using UnityEngine;

public class CameraScale : MonoBehaviour
{
	public static float minimumOrthSize = 300f;
	
	private Camera mainCam;
	public static float RootOrthographicSize;
	
	public static float OrthoOffset;
	
	private CameraFollow camFollowScript;
	
	
	private bool scaling;
	private float startDistance;
	
	private float delta;
	
	private void Awake()
	{
		OrthoOffset = 0;
		
		mainCam = Camera.main;
		RootOrthographicSize = mainCam.orthographicSize;
		
		camFollowScript = GetComponent<CameraFollow>();
	}
	
	void Update()
	{
		if(OptionsMenuInGame.Paused || HudManager.MenuActive)
		{
			return;
		}
		
		if(Input.touchCount > 1 && !camFollowScript.ZoomedToMax)
		{
			if(!scaling)
			{
				startDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
				scaling = true;
			}
		
			// Pinching in shrinks the finger distance: start 200 and now 170 gives a delta of 30,
			// which is added to the offset. startDistance is then refreshed so each frame adds
			// only its own change.
			delta = startDistance - Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
				
			OrthoOffset += delta;
			
			if(OrthoOffset < 0)
			{
				OrthoOffset = 0;
			}
		
			startDistance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
		}
		else
		{
			scaling = false;	
		}
		OrthoOffset += Input.GetAxis("Mouse ScrollWheel") * 100.0f;
		
		if(OrthoOffset > 5.0f)
		{
			camFollowScript.StartZoomToMax();	
			OrthoOffset = 0;
		}
	}
}
