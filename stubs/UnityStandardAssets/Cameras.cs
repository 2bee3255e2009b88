// Stand-in for Unity's Standard Assets camera rigs (UnityStandardAssets.Cameras), with this project's pivot/camera fields.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    // The one base of the rigs: a target to follow and, for the pivot-based rigs, a pivot and a camera.
    public abstract class CameraRig : MonoBehaviour
    {
        public Transform PivotObj;
        public Transform CamraObj;

        public Transform Target { get; private set; }

        public void SetTarget(Transform newTransform)
        {
            Target = newTransform;
        }

        public void ResetLocal(Vector3 rigLocalPosition, Quaternion rigLocalRotation, Vector3 pivotLocalPosition, Quaternion pivotLocalRotation,
            Vector3 cameraLocalPosition, Quaternion cameraLocalRotation)
        {
            transform.localPosition = rigLocalPosition;
            transform.localRotation = rigLocalRotation;
            PivotObj.localPosition = pivotLocalPosition;
            PivotObj.localRotation = pivotLocalRotation;
            CamraObj.localPosition = cameraLocalPosition;
            CamraObj.localRotation = cameraLocalRotation;
        }
    }

    public class FreeLookCam : CameraRig
    {
        public RigInput Input = new RigInput();

        // Each frame the rig turns about Y by Rotation.x degrees and the pivot tilts about X by Rotation.y.
        private void Update()
        {
            transform.localRotation = Quaternion.Multiply(transform.localRotation, Quaternion.Euler(0f, Input.Rotation.x, 0f));
            PivotObj.localRotation = Quaternion.Multiply(PivotObj.localRotation, Quaternion.Euler(Input.Rotation.y, 0f, 0f));
        }

        public class RigInput
        {
            public bool CursorLocked;
            public Vector2 Rotation;
        }
    }

    public class AutoCam : CameraRig
    {
    }

    public class LookatTarget : CameraRig
    {
    }
}
