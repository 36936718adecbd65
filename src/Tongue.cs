using UnityEngine;

/// <summary>
/// The lizard's tongue. Shown, it shoots out of the mouth along its up direction until it reaches
/// its reach, then draws back; once back in, retracted is true and the owner hides it. Stick holds
/// it out while the owner keeps its tip on a target with SetTipPosition; Unstick draws it back.
/// </summary>
public class Tongue : RenderableLine
{
	/// <summary>
	/// Units a second the tongue grows and draws back.
	/// </summary>
	public float speed = 3000f;
	
	/// <summary>
	/// The length at which an unstuck tongue turns back; the lizard aims at flowers within 450.
	/// </summary>
	public float reach = 450f;
	
	/// <summary>
	/// The length it has the moment it is shown, so its tip already points the way it is going.
	/// </summary>
	public float startLength = 10f;
	
	private bool isRetracted = true;
	private bool stuck = false;
	private bool drawingBack = false;
	
	/// <summary>
	/// True at rest and once the tongue has come back in; false from Show until then.
	/// </summary>
	public bool retracted
	{
		get { return isRetracted; }
	}
	
	public override void Show()
	{
		base.Show();
		isRetracted = false;
		stuck = false;
		drawingBack = false;
		if (Tip)
			SetLength(Mathf.Min(startLength, reach));
	}
	
	public override void Hide()
	{
		base.Hide();
		isRetracted = true;
		stuck = false;
		drawingBack = false;
		if (Tip)
			SetLength(0f);
	}
	
	/// <summary>
	/// Holds the tongue out: it stops growing or drawing back, and its tip goes where the owner puts it.
	/// </summary>
	public void Stick()
	{
		stuck = true;
		drawingBack = false;
		isRetracted = false;
	}
	
	/// <summary>
	/// Lets go and draws the tongue back in. A hidden or empty tongue counts as back at once.
	/// </summary>
	public void Unstick()
	{
		stuck = false;
		if (hidden || length <= 0f)
		{
			drawingBack = false;
			isRetracted = true;
		}
		else
		{
			drawingBack = true;
		}
	}
	
	void Update()
	{
		if (stuck || isRetracted || OptionsMenuInGame.Paused)
			return;
		
		float step = speed * Time.deltaTime;
		if (drawingBack)
		{
			float newLength = length - step;
			if (newLength <= 0f)
			{
				newLength = 0f;
				drawingBack = false;
				isRetracted = true;
			}
			SetLength(newLength);
		}
		else
		{
			float newLength = length + step;
			if (newLength >= reach)
			{
				newLength = reach;
				drawingBack = true;
			}
			SetLength(newLength);
		}
	}
}
