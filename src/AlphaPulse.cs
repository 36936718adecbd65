using UnityEngine;

/// <summary>
/// Pulses the alpha of its renderers (and of a TextSprite on the same object) between minAlpha and
/// maxAlpha, one full pulse every `period` seconds. Used on the "tap to start" prompt.
/// </summary>
public class AlphaPulse : MonoBehaviour
{
    /// <summary>
    /// The pulsing renderers. Left empty, it is filled with the renderers of this object and its
    /// children (a TextSprite's glyphs appear once its text is built).
    /// </summary>
    public Renderer[] rends = new Renderer[0];

    public float minAlpha = 0.2f;
    public float maxAlpha = 1f;
    public float period = 1.5f;

    float timer = 0;
    float alpha = 1;

    TextSprite textSprite;

    void Awake()
    {
        if (rends == null)
            rends = new Renderer[0];

        textSprite = GetComponent<TextSprite>();
        FindRenderers();
    }

    /// <summary>
    /// Collects the renderers when the list is empty or one of them was destroyed (a rebuilt text
    /// replaces its glyphs).
    /// </summary>
    void FindRenderers()
    {
        bool refresh = rends.Length == 0;
        foreach (Renderer r in rends)
        {
            if (r == null)
                refresh = true;
        }

        if (refresh)
            rends = GetComponentsInChildren<Renderer>();
    }

    void Update()
    {
        FindRenderers();

        timer += Time.deltaTime;

        float wave = 0.5f + 0.5f * Mathf.Cos(timer * 2 * Mathf.PI / Mathf.Max(0.01f, period));
        alpha = Mathf.Lerp(minAlpha, maxAlpha, wave);

        foreach (Renderer r in rends)
        {
            if (r == null || r.sharedMaterial == null)
                continue;

            Color c = r.material.color;
            c.a = alpha;
            r.material.color = c;
        }

        if (textSprite != null)
        {
            Color c = Color.white;
            c.a = alpha;
            textSprite.SetColor(c);
        }
    }
}
