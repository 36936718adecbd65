/*
 * Lets an object's render camera be read or assigned, directly or through SetCamera.
 */
using UnityEngine;

public interface IUseCamera
{
    void SetCamera();

    void SetCamera(Camera c);

    Camera RenderCamera { get; set; }
}
