/*
 * Asks the game manager at start whether this device can handle full-screen blur.
 */
using UnityEngine;

public class CameraBlur : MonoBehaviour
{
    void Start()
    {
        if (SingletonBase<GameManager>.Instance.DeviceCanHandleFullScreenBlur())
        {
        }
    }
}
