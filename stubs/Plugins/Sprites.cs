// Stand-in for the third-party 2D sprite package (SpriteRoot, SpriteBase, Sprite, PackedSprite,
// TextureAnim, CSpriteFrame). No sprite meshes or texture atlases are built: a sprite keeps its
// size, offset and colour (the colour reaches its renderer's material), and a PackedSprite steps
// through named animations frame by frame and reports each frame to its frame delegate.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the sprite components: size, offset and colour.
/// Prefab fields: width, height, offset (x,y,z), color (r,g,b[,a]), dynamic.
/// </summary>
public class SpriteRoot : MonoBehaviour
{
	/// <summary>Where the sprite's origin sits on its quad.</summary>
	public enum ANCHOR_METHOD
	{
		UPPER_LEFT,
		UPPER_CENTER,
		UPPER_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT,
		TEXTURE_OFFSET
	}

	/// <summary>Width of the quad in world units.</summary>
	public float width;

	/// <summary>Height of the quad in world units.</summary>
	public float height;

	/// <summary>Shift of the quad from the object's origin.</summary>
	public Vector3 offset = Vector3.zero;

	/// <summary>Tint of the sprite; SetColor changes it.</summary>
	public Color color = Color.white;

	/// <summary>Marks a sprite whose size or colour changes at run time.</summary>
	public bool dynamic;

	/// <summary>Shows the prefab's colour on the renderer.</summary>
	protected virtual void Awake()
	{
		ApplyColor();
	}

	/// <summary>Stores the colour and sets it on the renderer's material when there is one.</summary>
	public void SetColor(Color c)
	{
		color = c;
		ApplyColor();
	}

	/// <summary>Sets the quad's width and height in world units.</summary>
	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	private void ApplyColor()
	{
		Renderer r = GetComponent<Renderer>();
		if (r == null)
		{
			return;
		}
		Material m = r.material;
		if (m != null)
		{
			m.color = color;
		}
	}
}

/// <summary>
/// A sprite that can report animation frames to a delegate.
/// </summary>
public class SpriteBase : SpriteRoot
{
	/// <summary>Called with the sprite and the frame index each time a new frame is shown.</summary>
	public delegate void AnimFrameDelegate(SpriteBase sprite, int frame);

	private AnimFrameDelegate animFrameDelegate;

	/// <summary>Sets (or with null clears) the delegate called on each new animation frame.</summary>
	public void SetAnimFrameDelegate(AnimFrameDelegate del)
	{
		animFrameDelegate = del;
	}

	/// <summary>Calls the frame delegate, if any, for the given frame.</summary>
	protected void CallAnimFrameDelegate(int frame)
	{
		AnimFrameDelegate del = animFrameDelegate;
		if (del != null)
		{
			del(this, frame);
		}
	}
}

/// <summary>
/// A still sprite.
/// </summary>
public class Sprite : SpriteBase
{
}

/// <summary>
/// One frame of a packed sprite.
/// </summary>
[System.Serializable]
public class CSpriteFrame
{
}

/// <summary>
/// A named animation of a PackedSprite.
/// Prefab value: {name=Idle frames=10 fps=30 loop=1 onAnimEnd=Do_Nothing}.
/// </summary>
[System.Serializable]
public class TextureAnim
{
	/// <summary>What a non-looping animation does after its last frame.</summary>
	public enum ANIM_END_ACTION
	{
		/// <summary>Stays on the last frame and stops.</summary>
		Do_Nothing,
		/// <summary>Goes back to animation 0 and plays it.</summary>
		PlayDefaultAnim
	}

	public string name = "";

	/// <summary>Number of frames.</summary>
	public int frames = 1;

	/// <summary>Frames per second.</summary>
	public float fps = 30f;

	public bool loop;

	public ANIM_END_ACTION onAnimEnd = ANIM_END_ACTION.Do_Nothing;
}

/// <summary>
/// A sprite with named frame animations, stepped every Update.
/// Prefab fields: those of SpriteRoot, plus
/// animations=[{name=Idle frames=10 fps=30 loop=1};{name=Lick frames=12 fps=30}] and
/// playAnimOnStart (an animation name, or empty for none).
/// </summary>
public class PackedSprite : SpriteBase
{
	/// <summary>The animations, by index; CurAnimIndex points into this array.</summary>
	public TextureAnim[] animations = new TextureAnim[0];

	/// <summary>Name of the animation to play in Start (empty: none).</summary>
	public string playAnimOnStart = "";

	private int curAnimIndex;
	private int curFrame;
	private float frameTimer;
	private bool animating;
	private int playCount;

	/// <summary>Index in animations of the current (or last played) animation.</summary>
	public int CurAnimIndex
	{
		get { return curAnimIndex; }
	}

	/// <summary>True while an animation is running.</summary>
	public bool IsAnimating()
	{
		return animating;
	}

	/// <summary>Stops on the frame shown; CurAnimIndex stays.</summary>
	public void StopAnim()
	{
		animating = false;
		frameTimer = 0f;
	}

	/// <summary>Starts the named animation at frame 0. An unknown name does nothing.</summary>
	public void PlayAnim(string name)
	{
		int index = FindAnim(name);
		if (index >= 0)
		{
			PlayAnim(index);
		}
	}

	/// <summary>Starts the animation at that index at frame 0. An index out of range does nothing.</summary>
	public void PlayAnim(int index)
	{
		if (animations == null || index < 0 || index >= animations.Length || animations[index] == null)
		{
			return;
		}
		playCount++;
		curAnimIndex = index;
		curFrame = 0;
		frameTimer = 0f;
		animating = true;
		CallAnimFrameDelegate(0);
	}

	protected virtual void Start()
	{
		if (playCount > 0 || string.IsNullOrEmpty(playAnimOnStart))
		{
			return;
		}
		int index;
		if (FindAnim(playAnimOnStart) < 0 && int.TryParse(playAnimOnStart, out index))
		{
			PlayAnim(index);
		}
		else
		{
			PlayAnim(playAnimOnStart);
		}
	}

	/// <summary>
	/// Advances by Time.deltaTime * fps frames, one frame at a time, calling the frame delegate on
	/// each new frame. After the last frame a looping animation starts again at frame 0; otherwise
	/// it stops on the last frame or goes back to animation 0, as its onAnimEnd says.
	/// </summary>
	protected virtual void Update()
	{
		if (!animating)
		{
			return;
		}
		frameTimer += Time.deltaTime;
		while (animating)
		{
			TextureAnim anim = animations[curAnimIndex];
			if (anim.fps <= 0f)
			{
				frameTimer = 0f;
				return;
			}
			float frameTime = 1f / anim.fps;
			if (frameTimer < frameTime)
			{
				return;
			}
			frameTimer -= frameTime;
			int next = curFrame + 1;
			if (next >= Mathf.Max(anim.frames, 1))
			{
				if (anim.loop)
				{
					next = 0;
				}
				else if (anim.onAnimEnd == TextureAnim.ANIM_END_ACTION.Do_Nothing)
				{
					StopAnim();
					return;
				}
				else
				{
					PlayAnim(0);
					return;
				}
			}
			curFrame = next;
			int count = playCount;
			CallAnimFrameDelegate(curFrame);
			if (playCount != count)
			{
				// The delegate started another animation (or restarted this one).
				return;
			}
		}
	}

	private int FindAnim(string name)
	{
		for (int i = 0; animations != null && i < animations.Length; i++)
		{
			if (animations[i] != null && animations[i].name == name)
			{
				return i;
			}
		}
		return -1;
	}
}
