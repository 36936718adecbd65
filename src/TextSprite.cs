using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The game's text: one FontRect glyph child per character, taken from a font atlas of 64-pixel
/// cells (8 columns, 14 rows in 512 by 896). Set Text, Center, Scale and fontType, then Init builds
/// the glyphs; a text that was never built is built in Start.
/// </summary>
public class TextSprite : MonoBehaviour
{
    /// <summary>
    /// Font styles. Level files give them as numbers: 0 MENU, 1 TUTORIAL, 2 LEVEL.
    /// </summary>
    public enum FontType
    {
        MENU,
        TUTORIAL,
        LEVEL
    }

    /// <summary>
    /// The atlas holds these characters in order, left to right and top to bottom, starting with
    /// the space in the first cell.
    /// </summary>
    const string CHARACTERS = " !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~";

    const int COLUMNS = 8;

    const float CELL_SIZE = 64f;

    /// <summary>
    /// Glyph size for each FontType, as a factor of the 64-unit cell.
    /// </summary>
    static readonly float[] fontSizes = { 1f, 0.6f, 0.8f };

    /// <summary>
    /// Distance from one character to the next for each FontType, as a factor of the glyph size.
    /// </summary>
    static readonly float[] fontSpacings = { 0.6f, 0.55f, 0.6f };

    public FontType fontType = FontType.MENU;

    /// <summary>
    /// Material of the glyphs (the font atlas). Optional.
    /// </summary>
    public Material fontMaterial;

    string text = string.Empty;
    bool center = false;
    float scale = 1f;

    bool shown = true;
    bool built = false;
    bool colored = false;
    Color color = Color.white;

    List<FontRect> glyphs = new List<FontRect>();

    /// <summary>
    /// The text. Lines are split at '\n'. Init shows a change.
    /// </summary>
    public string Text
    {
        get { return text; }
        set { text = value != null ? value : string.Empty; }
    }

    /// <summary>
    /// Centred on the object when set; otherwise the first character sits on the object and the
    /// text runs right and down.
    /// </summary>
    public bool Center
    {
        get { return center; }
        set { center = value; }
    }

    public float Scale
    {
        get { return scale; }
        set { scale = value; }
    }

    /// <summary>
    /// True when the text has glyphs on screen: built, not hidden by SetActive, not faded out by
    /// SetColor, its object and all its parents active, and a glyph renderer enabled (a trigger
    /// switches the renderers themselves).
    /// </summary>
    public bool Visible
    {
        get
        {
            if (!shown || glyphs.Count == 0 || (colored && color.a <= 0))
                return false;

            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.active)
                    return false;
            }

            foreach (FontRect glyph in glyphs)
            {
                if (glyph != null && glyph.renderer.enabled)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A centred text from the "Prefabs/HUD/TextSprite" prefab, put at localPosition under parent
    /// (with none, at the root) on the parent's layer. Set Text, then Init builds it.
    /// </summary>
    public static TextSprite Make(Transform parent, Vector3 localPosition)
    {
        GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/HUD/TextSprite"));
        if (parent != null)
        {
            go.layer = parent.gameObject.layer;
            go.transform.parent = parent;
        }
        go.transform.localPosition = localPosition;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;

        TextSprite sprite = go.GetComponent<TextSprite>();
        sprite.Center = true;
        return sprite;
    }

    void Start()
    {
        if (!built)
            Init();
    }

    /// <summary>
    /// Rebuilds the glyphs for the current text, font, scale and centring.
    /// </summary>
    public void Init()
    {
        Clear();
        built = true;

        int type = Mathf.Clamp((int)fontType, 0, fontSizes.Length - 1);
        float glyphScale = scale * fontSizes[type];
        float advance = CELL_SIZE * glyphScale * fontSpacings[type];
        float lineHeight = CELL_SIZE * glyphScale;

        string[] lines = text.Split('\n');

        for (int l = 0; l < lines.Length; l++)
        {
            string line = lines[l].TrimEnd('\r');

            float x = center ? -(line.Length - 1) * advance * 0.5f : 0;
            float y = center ? ((lines.Length - 1) * 0.5f - l) * lineHeight : -l * lineHeight;

            for (int i = 0; i < line.Length; i++)
            {
                int cell = CHARACTERS.IndexOf(line[i]);

                // The space and characters missing from the atlas leave a gap.
                if (cell > 0)
                    AddGlyph(cell, new Vector3(x + i * advance, y, 0), glyphScale);
            }
        }

        if (colored)
            SetColor(color);
    }

    void AddGlyph(int cell, Vector3 localPosition, float glyphScale)
    {
        GameObject glyphObject = new GameObject("Glyph");
        FontRect glyph = glyphObject.AddComponent<FontRect>();

        glyph.setUV(cell % COLUMNS, cell / COLUMNS);

        glyphObject.layer = gameObject.layer;
        glyphObject.transform.parent = transform;
        glyphObject.transform.localPosition = localPosition;
        glyphObject.transform.localRotation = Quaternion.identity;
        glyphObject.transform.localScale = Vector3.one * glyphScale;

        glyph.initialize();

        if (fontMaterial != null)
            glyphObject.renderer.sharedMaterial = fontMaterial;

        glyphObject.renderer.enabled = shown;

        // A glyph follows the text's own active flag, so a later SetActiveRecursively on the text
        // or its parents switches both together.
        glyphObject.active = gameObject.active;

        glyphs.Add(glyph);
    }

    /// <summary>
    /// Removes the glyphs. The text is kept.
    /// </summary>
    public void Clear()
    {
        foreach (FontRect glyph in glyphs)
        {
            if (glyph != null)
            {
                glyph.gameObject.active = false;
                Destroy(glyph.gameObject);
            }
        }
        glyphs.Clear();
        built = false;
    }

    /// <summary>
    /// Shows or hides the glyphs without changing the object's active state.
    /// </summary>
    public void SetActive(bool active)
    {
        shown = active;

        foreach (FontRect glyph in glyphs)
        {
            if (glyph != null)
                glyph.renderer.enabled = active;
        }
    }

    /// <summary>
    /// Colours every glyph (the alpha fades the text); kept for later rebuilds.
    /// </summary>
    public void SetColor(Color c)
    {
        color = c;
        colored = true;

        foreach (FontRect glyph in glyphs)
        {
            if (glyph != null)
            {
                glyph.color = c;
                glyph.SetColor(c);
            }
        }
    }
}
