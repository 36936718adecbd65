using UnityEngine;

/// <summary>
/// A scenery layer that follows the camera by parralaxModifier: 0 stays put, 1 moves along with
/// the camera, values between give depth. Moved by ParralaxManager after the camera moves.
/// </summary>
public class Parralax : MonoBehaviour
{
    public float parralaxModifier = 0;

    Vector3 startPos;
    Vector3 cameraStart;
    bool started = false;

    void Awake()
    {
        ParralaxManager.Register(this);
    }

    void OnDestroy()
    {
        ParralaxManager.Unregister(this);
    }

    /// <summary>
    /// Places the layer at its start position plus the camera's motion since the first update,
    /// times the modifier (x and y only).
    /// </summary>
    public void Follow(Vector3 cameraPosition)
    {
        if (!started)
        {
            startPos = transform.position;
            cameraStart = cameraPosition;
            started = true;
        }

        Vector3 moved = cameraPosition - cameraStart;

        transform.position = new Vector3(startPos.x + moved.x * parralaxModifier,
                                         startPos.y + moved.y * parralaxModifier,
                                         startPos.z);
    }
}
