/*
 * Mirrors this camera's image horizontally.
 */
using UnityEngine;

public class CameraFlipper : MonoBehaviour
{
    Vector3 flipVector;
    Camera camera;

    private void Awake()
    {
        flipVector = new Vector3(-1.0f, 1.0f, 1.0f);
        camera = GetComponent<Camera>();
    }

    private void OnPreCull()
    {
        // The matrices are reset first, so the flip does not build up over frames.
        camera.ResetWorldToCameraMatrix();
        camera.ResetProjectionMatrix();

        // Scaling X by -1 also reverses triangle winding, which is why culling is inverted while
        // this camera renders and restored afterwards.
        camera.projectionMatrix = camera.projectionMatrix * Matrix4x4.Scale(flipVector);
    }

    private void OnPreRender()
    {
        GL.invertCulling = true;
    }

    private void OnPostRender()
    {
        GL.invertCulling = false;
    }
}
