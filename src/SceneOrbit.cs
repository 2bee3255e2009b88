/*
 * Orbits a camera rig driven by mouse or touch axes and eases the camera toward one of several
 * preset camera poses. Update first applies last frame's input by easing the camera, tilt, spin
 * and pivot distance toward their desired values, then reads new input. Input is zeroed instead
 * when the first touch is over a UI element. SwitchDPCamera picks a preset, re-reads the current
 * angles as the new targets and clears input. Each easing moves a fixed fraction per frame, not
 * per second.
 */
using UnityEngine;
using Base;

using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.EventSystems;

public class SceneOrbit : MonoBehaviour
{
    /// <summary>
    /// Input for one frame; the rotation axes are clamped to -1..1 when read.
    /// </summary>
    public class RigInput
    {
        public float Zoom;
        public Vector2 Rotation = Vector2.zero;
        public void Reset()
        {
            Rotation = Vector2.zero;
            Zoom = 0;
        }
    }

    public Transform PivotObj;
    public Transform RotXObj;
    public Transform RotYObj;
    public Transform CameraObj;
    /// <summary>
    /// Preset camera transforms. Start stores the unit direction from the pivot to each one,
    /// indexed like this array.
    /// </summary>
    public Transform[] DP_Cameras;
    public int CameraIndex = 0;
    public RigInput RInput = new RigInput();

    public float RotXTurnSpeed = 0.5f;
    public float RotYTurnSpeed = 1f;
    public float TiltMax = 20f;
    public float TiltMin = -5f;
    public float ZoomSpeed = 0.1f;
    public float ZoomMin;
    public float ZoomMax = 1.7f;
    /// <summary>
    /// Fraction of the remaining gap closed each frame: 0.01 moves the camera 1% of the way to its
    /// target per frame.
    /// </summary>
    [Range(0f, 1f)]
    public float Delay = 0.01f;

    //---------------------------
    private Vector3[] _pivot2CameraDirs;

    private float _desiredPivotYDeg;
    private float _desiredPivotLocalXDeg;
    private float _desiredSceneLocalYDeg;
    private float _desiredZoom;
    private Vector3 _desiredCameraPosition;
    private Quaternion _desiredCameraRotation;
    //--------------------------
    private float _currentZoom;

    /// <summary>
    /// Out-of-range indices are ignored and leave the current preset in place.
    /// </summary>
    public void SwitchDPCamera(int index)
    {
        if (index >= 0 && index < DP_Cameras.Length)
        {
            _desiredCameraPosition = DP_Cameras[index].position;
            _desiredCameraRotation = DP_Cameras[index].rotation;
            _desiredPivotYDeg = RotXObj.rotation.eulerAngles.y;
            _desiredPivotLocalXDeg = RotXObj.localRotation.eulerAngles.x;
            _desiredSceneLocalYDeg = RotYObj.localRotation.eulerAngles.y;
            RInput.Reset();
            CameraIndex = index;
        }
    }

    /// <summary>
    /// SwitchDPCamera(0) runs last, so the first preset becomes the starting target after the
    /// directions are stored.
    /// </summary>
    private void Start()
    {
        _desiredPivotYDeg = RotXObj.rotation.eulerAngles.y;
        _desiredPivotLocalXDeg = PivotObj.localRotation.eulerAngles.x;
        _desiredSceneLocalYDeg = RotYObj.localRotation.eulerAngles.y;
        _desiredZoom = PivotObj.localPosition.z;

        _pivot2CameraDirs = new Vector3[DP_Cameras.Length];
        for (int i = 0; i < DP_Cameras.Length; i++)
            _pivot2CameraDirs[i] = (DP_Cameras[i].position - PivotObj.position).normalized;

        SwitchDPCamera(0);
    }

    private void Update()
    {
        CameraMovement();

        HandleRotation();
        HandleZoom();

        // Over UI, input is cleared and not read, so dragging on a control does not turn or zoom
        // the view.
        if (Input.touchCount > 0)
        {
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                RInput.Rotation.x = 0;
                RInput.Rotation.y = 0;
                RInput.Zoom = 0;
                return;
            }         
        }

        RInput.Rotation.x = 0;
        RInput.Rotation.y = 0;
        RInput.Rotation.x = CrossPlatformInputManager.GetAxis("Mouse X");
        RInput.Rotation.y = CrossPlatformInputManager.GetAxis("Mouse Y");
        RInput.Rotation.x = Mathf.Clamp(RInput.Rotation.x, -1, 1);
        RInput.Rotation.y = Mathf.Clamp(RInput.Rotation.y, -1, 1);
        RInput.Zoom = CrossPlatformInputManager.GetAxis("Mouse ScrollWheel");
    }

    private void CameraMovement()
    {
        Vector3 cameraPos = CameraObj.position;
        Quaternion cameraRot = CameraObj.rotation;
        CameraObj.position = Vector3.Lerp(cameraPos, _desiredCameraPosition, Delay);
        CameraObj.rotation = Quaternion.Lerp(cameraRot, _desiredCameraRotation, Delay);
    }

    private void HandleRotation()
    {
        float deltaTime = Delay;

        _desiredPivotLocalXDeg -= RInput.Rotation.y * RotYTurnSpeed;

        // Euler angles come back in 0..360, so values above 180 are mapped to negative before
        // clamping: 350 becomes -10, then TiltMin -5.
        if (_desiredPivotLocalXDeg > 180)
            _desiredPivotLocalXDeg -= 360;

        _desiredPivotLocalXDeg = ClampAngle(_desiredPivotLocalXDeg, TiltMin, TiltMax);
        float localRotValue = RotXObj.localRotation.eulerAngles.x;
        float localTiltX = Mathf.LerpAngle(localRotValue, _desiredPivotLocalXDeg, deltaTime);
        RotXObj.localRotation = Quaternion.Euler(localTiltX, RotXObj.localRotation.eulerAngles.y, RotXObj.localRotation.eulerAngles.z);

        // Horizontal input spins the Y rig without limit; LerpAngle takes the short way round.
        _desiredSceneLocalYDeg -= RInput.Rotation.x * RotXTurnSpeed;
        float localRotValueY = RotYObj.localRotation.eulerAngles.y;
        float localTiltY = Mathf.LerpAngle(localRotValueY, _desiredSceneLocalYDeg, deltaTime);
        RotYObj.localRotation = Quaternion.Euler(0, localTiltY, 0);
    }

    private void HandleZoom()
    {
        // Zoom eases five times slower than rotation, 0.002 per frame at the default Delay.
        float deltaTime = Delay * 0.2f;

        _desiredZoom += RInput.Zoom * ZoomSpeed;
        _desiredZoom = Mathf.Clamp(_desiredZoom, ZoomMin, ZoomMax);

        float zoom = Mathf.Lerp(_currentZoom, _desiredZoom, deltaTime);

        // The pivot's target is the current preset's unit direction scaled by the eased zoom
        // value.
        Vector3 desiredCameraPosition = _pivot2CameraDirs[CameraIndex] * zoom;
        PivotObj.position = Vector3.Lerp(PivotObj.position, desiredCameraPosition, deltaTime);

        _currentZoom = zoom;
    }

    /// <summary>
    /// Shifts angles beyond ±360 by one full turn, then clamps to min..max.
    /// </summary>
    private float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
            angle += 360F;
        if (angle > 360F)
            angle -= 360F;
        return Mathf.Clamp(angle, min, max);
    }
}
