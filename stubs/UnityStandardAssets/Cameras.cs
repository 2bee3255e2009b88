// Stand-in for Unity's Standard Assets camera rigs (UnityStandardAssets.Cameras), with this project's pivot/camera fields.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
    public abstract class AbstractTargetFollower : MonoBehaviour
    {
        public Transform Target { get; private set; }

        public virtual void SetTarget(Transform newTransform)
        {
            Target = newTransform;
        }
    }

    public abstract class PivotBasedCameraRig : AbstractTargetFollower
    {
        public Transform PivotObj;
        public Transform CamraObj;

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

    public class FreeLookCam : PivotBasedCameraRig
    {
        public RigInput Input = new RigInput();

        // Each frame the rig turns about Y by Rotation.x degrees and the pivot tilts about X by Rotation.y.
        private void Update()
        {
            transform.localRotation = transform.localRotation * Quaternion.Euler(0f, Input.Rotation.x, 0f);
            PivotObj.localRotation = PivotObj.localRotation * Quaternion.Euler(Input.Rotation.y, 0f, 0f);
        }

        public class RigInput
        {
            public bool CursorLocked;
            public Vector2 Rotation;
        }
    }

    public class AutoCam : PivotBasedCameraRig
    {
    }

    public class LookatTarget : AbstractTargetFollower
    {
    }
}
