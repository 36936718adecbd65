/*
 * Shows one of four cursor graphics at the input cursor position, chosen by the action ChamInput
 * reports while the pointer is held. Start gathers the tongue cursor's Sprite children, makes them
 * transparent, deactivates every cursor and takes the walk cursor object from the Swing in the
 * scene. Each held frame, Update switches on ChamInput.CurrentAction, activating one cursor and
 * deactivating the rest. On release the other cursors switch off, while the tongue sprites fade
 * out instead of vanishing.
 */
using UnityEngine;

public class ChamCursor : MonoBehaviour
{
	public GameObject TongueObject;
	public GameObject NoAction;
	public GameObject Walk;
	public GameObject Launch;
	
	
	
	
	private Object[] TongueSprites;
	
	private float timer;
	
	private Color spriteColor = Color.white;
	
	
	const float WAIT_TIME		= 0f;
	
	private GameObject walkCursor;
	private Swing player;
	void Start()
	{
		spriteColor.a = 0;			
		// Keeps every Sprite under the tongue cursor so their alpha can be set together here and
		// in Update.
		TongueSprites = TongueObject.GetComponentsInChildren(typeof(Sprite));
		foreach(Sprite sprite in TongueSprites)
		{
			sprite.SetColor(spriteColor);
		}
		Deactivate(TongueObject);
		Deactivate(NoAction);
		Deactivate(Walk);
		Deactivate(Launch);
		
		player = FindObjectOfType(typeof(Swing)) as Swing;
		
		if(player)
		{
			walkCursor = (FindObjectOfType(typeof(Swing)) as Swing).WalkCursor;
		}
	}
	
	void Update()
	{
		if(ChamInput.MouseDown && ChamInput.Player != null && !HudManager.MenuActive && !CameraFollow.TapToContinue && !OptionsMenuInGame.Paused)
		{
			timer += Time.deltaTime;
			// With WAIT_TIME at 0 the cursor shows from the first held frame, since timer is
			// positive after one deltaTime.
			if(timer > WAIT_TIME)
			{
				switch (ChamInput.CurrentAction)
				{
					case ChamInput.Action.CANT_SHOOT:
						Deactivate(TongueObject);
						Deactivate(Walk);
						HideWalkCursor();
						Deactivate(Launch);
						
						Activate(NoAction);
						// Each cursor takes the input cursor's x and y but a fixed z of -20.
						Vector3 pos = ChamInput.CursorPosition;
						pos.z = -20;
						NoAction.transform.position = pos;
						break;
					case ChamInput.Action.SHOOT_TONGUE:
						spriteColor.a = 1;
						foreach(Sprite sprite in TongueSprites)
						{
							sprite.SetColor(spriteColor);
						}
	
						Activate(TongueObject);
						Deactivate(NoAction);
						Deactivate(Walk);
						HideWalkCursor();
						Deactivate(Launch);
						pos = ChamInput.CursorPosition;
						pos.z = -20;
						TongueObject.transform.position = pos;
						break;
					case ChamInput.Action.WALK:
						Deactivate(TongueObject);
						Deactivate(NoAction);
						Deactivate(Launch);
						
						Activate(Walk);
						ShowWalkCursor();
						pos = ChamInput.CursorPosition;
						pos.z = -20;
						Walk.transform.position = pos;
						break;
					case ChamInput.Action.LAUNCH:
						Deactivate(TongueObject);
						Deactivate(NoAction);
						Deactivate(Walk);
						
						HideWalkCursor();
						Activate(Launch);
						pos = ChamInput.CursorPosition;
						pos.z = -20;
						Launch.transform.position = pos;
						break;
					case ChamInput.Action.NO_ACTION:
						Deactivate(TongueObject);
						Deactivate(NoAction);
						Deactivate(Walk);
						Deactivate(Launch);
						HideWalkCursor();
						break;
				}
			}
			else
			{
				Deactivate(TongueObject);
				Deactivate(NoAction);
				Deactivate(Walk);
				Deactivate(Launch);
				HideWalkCursor();
			}
		}
		else
		{
			// Alpha falls by 2 per second, so a fully shown tongue cursor fades out in half a
			// second. The timer is reset so the next hold counts from zero.
			spriteColor.a = Mathf.Clamp01(spriteColor.a - Time.deltaTime * 2);
			foreach(Sprite sprite in TongueSprites)
			{
				sprite.SetColor(spriteColor);
			}
			Deactivate(NoAction);
			Deactivate(Walk);
			Deactivate(Launch);
			
			timer = 0.0f;
		}
	}
	
	void ShowWalkCursor()
	{
		if(!walkCursor) return;
		
		walkCursor.active = true;

		
		if(player)
		{
			// The walk cursor stays hidden while the pointer is within 75 units vertically of the
			// player.
			if(Mathf.Abs(player.transform.position.y - ChamInput.MousePosition.y) < 75.0f)
			{
				walkCursor.active = false;	
			}
		}
				// Turns the cursor to match the player's up direction: 0 or 180 degrees for up or
				// down, and 90 for left with -90 for any other direction.
				if(player.UpDirection == Vector3.up)
		{
			walkCursor.transform.localRotation = Quaternion.identity;
		}
		else if(player.UpDirection == -Vector3.up)
		{
			walkCursor.transform.localRotation = Quaternion.Euler(0,0, 180f);
		}
		else
		{
			walkCursor.transform.localRotation = Quaternion.Euler(0,0, player.UpDirection == Vector3.left ? 90 : -90);
		}
		
		// Bobs the cursor along the up direction between 50 and 70 units from the walk point,
		// repeating every half second because the cosine is taken by absolute value. At time 0 the
		// offset is 70, and at 0.25 s it is 50.
		walkCursor.transform.position = ChamInput.WalkPosition + player.UpDirection*(50 + Mathf.Abs(Mathf.Cos(Time.time * 6.28f) * 20));
	}
	
	void HideWalkCursor()
	{
		if(!walkCursor) return;
		
		// The walk cursor is left visible while the player is in its WALK state.
		if(player.GetState != Swing.State.WALK)
		{
			walkCursor.active = false;
		}
	}
	
	void Activate(GameObject obj)
	{
		// Checking active first avoids a recursive activation call every frame for cursors already
		// in the right state.
		if(!obj.active)
		{
			obj.SetActiveRecursively(true);
		}
	}
	
	void Deactivate(GameObject obj)
	{
		if(obj.active)
		{
			obj.SetActiveRecursively(false);
		}
	}
}
