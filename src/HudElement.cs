using UnityEngine;

/// <summary>
/// A HUD button on a sprite. A press that starts and is released on the sprite's rectangle plays
/// the click sound and calls MouseReleased, unless the menu it sits in was being dragged, the
/// screen transition covers the screen or the rate screen is up. Subclasses set their text in
/// Awake; the label is made from the TextSprite prefab.
/// </summary>
public class HudElement : MonoBehaviour
{
    public SpriteRoot sprite;

    /// <summary>
    /// Label text. An empty text makes no label.
    /// </summary>
    public string text = string.Empty;

    protected TextSprite label;

    float _depth = 0;

    /// <summary>
    /// Local z of the button: negative values draw it in front of the rest of its menu.
    /// </summary>
    public float depth
    {
        get { return _depth; }
        set
        {
            _depth = value;
            Vector3 pos = transform.localPosition;
            pos.z = value;
            transform.localPosition = pos;
        }
    }

    bool wasDown = false;
    bool pressedOnButton = false;
    bool dragSeen = false;

    protected virtual void Awake()
    {
        if (sprite == null)
            sprite = GetComponent<SpriteRoot>();
    }

    protected virtual void Start()
    {
        if (label == null && !string.IsNullOrEmpty(text))
            InitializeText();
    }

    /// <summary>
    /// Makes the label: a TextSprite from "Prefabs/HUD/TextSprite", centred on the button, just in
    /// front of it.
    /// </summary>
    public void InitializeText()
    {
        if (label == null)
            label = TextSprite.Make(transform, new Vector3(0, 0, -1));

        label.Text = text;
        label.Init();
    }

    /// <summary>
    /// Changes the text and rebuilds the label when there is one.
    /// </summary>
    protected void SetText(string newText)
    {
        text = newText;

        if (label != null)
        {
            label.Text = text;
            label.Init();
        }
    }

    /// <summary>
    /// Called when the button is clicked. Plays the click sound; overrides call this first.
    /// </summary>
    public virtual void MouseReleased()
    {
        AudioManager.Play(AudioManager.SFX.BUTTON_CLICK);
    }

    /// <summary>
    /// Whether the button takes clicks while the rate screen is up.
    /// </summary>
    protected virtual bool WorksUnderRateScreen
    {
        get { return false; }
    }

    /// <summary>
    /// Press and release are read from "Fire1": a press starts when it leaves 0 and ends when it
    /// comes back to 0. Checked in LateUpdate, after the menus have read this frame's input.
    /// </summary>
    protected virtual void LateUpdate()
    {
        bool down = Input.GetAxis("Fire1") != 0;

        if (down && !wasDown)
        {
            pressedOnButton = Usable() && OnSprite();
            dragSeen = false;
        }

        if (down && MenuDragging())
            dragSeen = true;

        bool clicked = false;

        if (!down && wasDown)
        {
            clicked = pressedOnButton && !dragSeen && !MenuDragging() && Usable() && OnSprite();
            pressedOnButton = false;
        }

        wasDown = down;

        if (clicked)
            MouseReleased();
    }

    protected virtual bool Usable()
    {
        if (!gameObject.active || !enabled)
            return false;

        if (renderer != null && !renderer.enabled)
            return false;

        if (MenuTransition.Covering)
            return false;

        if (RateOurGame.ShowingRateScreen && !WorksUnderRateScreen)
            return false;

        return true;
    }

    /// <summary>
    /// True when the mouse is on the sprite's rectangle: its width and height scaled by the
    /// transform's lossy scale, around its world position plus offset.
    /// </summary>
    bool OnSprite()
    {
        if (sprite == null)
            sprite = GetComponent<SpriteRoot>();

        Camera cam = Camera.main;

        if (sprite == null || cam == null)
            return false;

        Vector3 point = cam.ScreenToWorldPoint(Input.mousePosition);

        Transform t = sprite.transform;
        Vector3 scale = t.lossyScale;

        Vector3 center = t.position + new Vector3(sprite.offset.x * scale.x, sprite.offset.y * scale.y, 0);

        float halfWidth = Mathf.Abs(sprite.width * scale.x) * 0.5f;
        float halfHeight = Mathf.Abs(sprite.height * scale.y) * 0.5f;

        return Mathf.Abs(point.x - center.x) <= halfWidth && Mathf.Abs(point.y - center.y) <= halfHeight;
    }

    /// <summary>
    /// The Dragging state of the Menu found on this object or its parents (false without one).
    /// </summary>
    bool MenuDragging()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            Menu menu = t.GetComponent<Menu>();
            if (menu != null)
                return menu.Dragging;
        }
        return false;
    }
}
