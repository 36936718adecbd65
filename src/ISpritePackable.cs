/*
 * Exposes a sprite's game object, animation states, anchor and colour, and whether it accepts
 * arbitrary animations.
 */
using UnityEngine;

public interface ISpritePackable
{
    GameObject gameObject { get; }

    TextureAnim[] States { get; set; }

    SpriteRoot.ANCHOR_METHOD Anchor { get; }

    Color Color { get; set; }

    bool SupportsArbitraryAnimations { get; }
}
