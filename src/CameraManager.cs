/*
 * Keeps one of three camera rigs found under this object active: a free-look orbit rig, an
 * auto-follow rig or a CCTV look-at camera. SwitchState picks a mode, and Update runs that mode's
 * handler each frame unless the pointer is over UI. In Show and Vehicle modes, holding the
 * free-look toggle moves the orbit rig to the auto rig's pose and feeds it mouse movement. In
 * Vehicle mode, releasing the toggle starts a countdown; when it ends, the orbit rig's pose is
 * copied back and the auto rig takes over. A static Instance is set in Awake.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    public enum State
    {
        Show,
        Vehicle,
        TPS,
        FPS,

        MAX
    }
    public enum CamType
    {
        FreeLook,
        Auto,
        CCTV,
        MAX
    }
    /// <summary>
    /// Starting at MAX means Update does nothing until SwitchState is called.
    /// </summary>
    State _curState = State.MAX;
    /// <summary>
    /// Starting at MAX means the SetDefaultCam call in Start turns off all three rigs.
    /// </summary>
    CamType _defaultType = CamType.MAX;

    public CamType _currentType = CamType.MAX;

    /// <summary>
    /// Awake overwrites this, so if several managers exist, the last one to awaken is returned.
    /// </summary>
    static CameraManager _instance;
    public static CameraManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public UnityStandardAssets.Cameras.FreeLookCam OrbitCamera;
    public UnityStandardAssets.Cameras.AutoCam AutoCamera;
    public UnityStandardAssets.Cameras.LookatTarget CCTVCamera;

    /// <summary>
    /// Read every frame by the state handlers; this class never writes to its fields.
    /// </summary>
    public CameraRigInput UserRigInput = new CameraRigInput();

    /// <summary>
    /// Remembers whether the toggle was held on the previous frame, so the press and release
    /// branches each run once per edge instead of every frame.
    /// </summary>
    bool _dragging = false;

    Transform _target;
    /// <summary>
    /// All three rigs get the target, including inactive ones, so whichever rig becomes active is
    /// already following it.
    /// </summary>
    public void SetTarget(Transform target)
    {
        _target = target;

        OrbitCamera.SetTarget(_target);
        AutoCamera.SetTarget(_target);
        CCTVCamera.SetTarget(_target);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        // The rigs are looked up by child name and replace any inspector values; a missing child
        // throws here.
        OrbitCamera = transform.Find("FreeLookCameraRig").GetComponent<UnityStandardAssets.Cameras.FreeLookCam>();
        AutoCamera = transform.Find("MultipurposeCameraRig").GetComponent<UnityStandardAssets.Cameras.AutoCam>();
        CCTVCamera = transform.Find("CctvCamera").GetComponent<UnityStandardAssets.Cameras.LookatTarget>();

        SetDefaultCam();
    }

    
    void Update()
    {
        // Returning early keeps clicks on UI from rotating the camera. This needs an EventSystem
        // in the scene.
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
            return;

        switch(_curState)
        {
            case State.Show:
                {
                    StateShowUpdate();
                }
                break;
            case State.Vehicle:
                {
                    StateVehicleUpdate();
                }
                break;
            // TPS and FPS have no per-frame handling.
            case State.TPS:
                break;
            case State.FPS:
                break;
        }
    }

    /// <summary>
    /// Show sets both the current and the default type before activating, while Vehicle changes
    /// only the default.
    /// </summary>
    public void SwitchState(State s)
    {
        _curState = s;
        switch(_curState)
        {
            case State.Show:
                {
                    _currentType = CamType.FreeLook;
                    _defaultType = CamType.FreeLook;
                    SetDefaultCam();
                }
                break;
            case State.Vehicle:
                {
                    StateVehicleInit();
                }
                break;
            case State.TPS:
                break;
            case State.FPS:
                break;
        }
    }

    /// <summary>
    /// These hold the pending switch back to the auto rig and the seconds left until it happens.
    /// </summary>
    bool _startReturnAutoCam = false;
    float _returnAutoCamDeltaTime = 0;
    /// <summary>
    /// Delay in seconds after releasing the free-look toggle in Vehicle mode.
    /// </summary>
    public float ReturnAutoCamDelay = 2;

    private void StateVehicleInit()
    {
        _defaultType = CamType.Auto;
        SetDefaultCam();
    }
    private void StateVehicleUpdate()
    {
        // On the press edge any pending return is cancelled. If the auto rig was showing, the
        // orbit rig first takes the auto rig's rig, pivot and camera poses, so the view does not
        // jump when it is activated.
        if (!_dragging && UserRigInput.ToggleFreeLook)
        {
            _dragging = true;
            OrbitCamera.Input.CursorLocked = true;

            _startReturnAutoCam = false;

            if (_currentType != CamType.FreeLook)
            {
                OrbitCamera.ResetLocal(AutoCamera.transform.localPosition, AutoCamera.transform.localRotation, 
                    AutoCamera.PivotObj.localPosition, AutoCamera.PivotObj.localRotation, 
                    AutoCamera.CamraObj.localPosition, AutoCamera.CamraObj.localRotation);

                _defaultType = CamType.FreeLook;
                SetDefaultCam();
            }
        }
        // On the release edge the countdown is armed. With the default 2 seconds at 60 fps, the
        // auto rig returns about 120 frames later.
        if (_dragging && !UserRigInput.ToggleFreeLook)
        {
            _dragging = false;
            OrbitCamera.Input.CursorLocked = false;


            _returnAutoCamDeltaTime = ReturnAutoCamDelay;
            _startReturnAutoCam = true;
        }

        if (_dragging)
        {
            OrbitCamera.Input.Rotation.x = UserRigInput.Mouse_X;
            OrbitCamera.Input.Rotation.y = UserRigInput.Mouse_Y;
        }
        else
        {
            // Rotation is zeroed while not dragging, so the orbit rig does not keep turning on a
            // stale mouse delta.
            OrbitCamera.Input.Rotation.x = 0;
            OrbitCamera.Input.Rotation.y = 0;
        }

        if (_startReturnAutoCam)
        {
            // Example: a delay of 2 at 0.02 seconds per frame reaches 0 after 100 frames, and the
            // switch below fires on that same frame. A delay of 0 fires on the first frame after
            // release.
            if(_returnAutoCamDeltaTime > 0)
            {
                _returnAutoCamDeltaTime -= Time.deltaTime;
            }
            if(_returnAutoCamDeltaTime <= 0)
            {
                // The auto rig takes over from the orbit rig's current pose, and the countdown
                // flag is cleared so this runs once.
                AutoCamera.ResetLocal(OrbitCamera.transform.localPosition, OrbitCamera.transform.localRotation,
                            OrbitCamera.PivotObj.localPosition, OrbitCamera.PivotObj.localRotation,
                            OrbitCamera.CamraObj.localPosition, OrbitCamera.CamraObj.localRotation);

                _defaultType = CamType.Auto;
                SetDefaultCam();

                _startReturnAutoCam = false;
            }
        }
    }

    private void StateShowInit()
    {
        _defaultType = CamType.FreeLook;
        SetDefaultCam();
    }
    /// <summary>
    /// Same as the Vehicle handler except that releasing the toggle starts no countdown, so the
    /// free-look rig stays active.
    /// </summary>
    private void StateShowUpdate()
    {
        if (!_dragging && UserRigInput.ToggleFreeLook)
        {
            _dragging = true;
            OrbitCamera.Input.CursorLocked = true;

            _startReturnAutoCam = false;

            if (_currentType != CamType.FreeLook)
            {
                OrbitCamera.ResetLocal(AutoCamera.transform.localPosition, AutoCamera.transform.localRotation,
                    AutoCamera.PivotObj.localPosition, AutoCamera.PivotObj.localRotation,
                    AutoCamera.CamraObj.localPosition, AutoCamera.CamraObj.localRotation);

                _defaultType = CamType.FreeLook;
                SetDefaultCam();
            }
        }
        if (_dragging && !UserRigInput.ToggleFreeLook)
        {
            _dragging = false;
            OrbitCamera.Input.CursorLocked = false;
        }

        if (_dragging)
        {
            OrbitCamera.Input.Rotation.x = UserRigInput.Mouse_X;
            OrbitCamera.Input.Rotation.y = UserRigInput.Mouse_Y;
        }
        else
        {
            OrbitCamera.Input.Rotation.x = 0;
            OrbitCamera.Input.Rotation.y = 0;
        }
    }

    /// <summary>
    /// Activates exactly the rig matching _defaultType, or none for MAX, then records that choice
    /// in _currentType, which the press handlers compare against.
    /// </summary>
    private void SetDefaultCam()
    {
        switch (_defaultType)
        {
            case CamType.FreeLook:
                {
                    OrbitCamera.gameObject.SetActive(true);
                    AutoCamera.gameObject.SetActive(false);
                    CCTVCamera.gameObject.SetActive(false);
                }
                break;
            case CamType.Auto:
                {
                    OrbitCamera.gameObject.SetActive(false);
                    AutoCamera.gameObject.SetActive(true);
                    CCTVCamera.gameObject.SetActive(false);
                }
                break;
            case CamType.CCTV:
                {
                    OrbitCamera.gameObject.SetActive(false);
                    AutoCamera.gameObject.SetActive(false);
                    CCTVCamera.gameObject.SetActive(true);
                }
                break;
            case CamType.MAX:
                {
                    OrbitCamera.gameObject.SetActive(false);
                    AutoCamera.gameObject.SetActive(false);
                    CCTVCamera.gameObject.SetActive(false);
                }
                break;
        }
        _currentType = _defaultType;
    }
}
