using UnityEngine;

/// <summary>
/// A coloured block of ground or wall (layer 8). Its box spans 100 units for each unit of scale,
/// so localScaleX * 50 is half its width and localScaleX * 100 its full width.
/// </summary>
public class GroundRect : MonoBehaviour
{
	/// <summary>
	/// The order matters: the number of a colour indexes per-colour lists such as FleshEater.colors.
	/// </summary>
	public enum GroundColor
	{
		Blue,
		Green,
		Magenta,
		Red,
		Yellow
	}
	
	public GroundColor color = GroundColor.Green;
	
	private Transform mTransform;
	
	void Awake()
	{
		mTransform = transform;
	}
	
	/// <summary>
	/// Read from the transform each time: the level loader scales a piece after it is created, so a
	/// value taken in Awake would still be the prefab's.
	/// </summary>
	public float localScaleX
	{
		get { return (mTransform ? mTransform : transform).localScale.x; }
	}
	
	public float localScaleY
	{
		get { return (mTransform ? mTransform : transform).localScale.y; }
	}
	
	/// <summary>
	/// Called when the lizard leaves the block by tongue or by being grabbed. A block, unlike a
	/// flower, has nothing to lock or regrow then.
	/// </summary>
	public void Departed()
	{
	}
}
