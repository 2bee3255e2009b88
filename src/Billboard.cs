/*
 * Turns this object each frame to face the camera's view plane. Awake takes Camera.main as the
 * reference camera, and Update aims the object using that camera's rotation, with GetAxis
 * supplying the up vector.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{

    public enum Axis
    {
        up,
        down,
        left,
        right,
        forward,
        back
    }

    private UnityEngine.Camera referenceCamera;
    public bool reverseFace = false;
    public Axis axis = Axis.up;

    public Vector3 GetAxis(Axis refAxis)
    {
        switch (refAxis)
        {
            case Axis.down: return Vector3.down;
            case Axis.forward: return Vector3.forward;
            case Axis.back: return Vector3.back;
            case Axis.left: return Vector3.left;
            case Axis.right: return Vector3.right;
        }

        return Vector3.up;
    }

    void Awake()
    {

        if (!referenceCamera)
            referenceCamera = Camera.main;
    }

    void Update()
    {
        // The object aims along the camera's back vector so its front faces the camera;
        // reverseFace aims it the other way.
        Vector3 targetPos = transform.position + referenceCamera.transform.rotation * (reverseFace ? Vector3.forward : Vector3.back);
        Vector3 targetOrientation = referenceCamera.transform.rotation * GetAxis(axis);

        transform.LookAt(targetPos, targetOrientation);
    }

}
