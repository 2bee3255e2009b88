/*
 * Plain holder for the toggle and mouse values that CameraManager reads each frame.
 */
using UnityEngine;

public class CameraRigInput
{
    public bool ToggleFreeLook = false;

    public float Mouse_X = 0f;
    public float Mouse_Y = 0f;
}
