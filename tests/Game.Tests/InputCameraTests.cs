/*
 * Builds each virtual-input control and camera rig on a bare GameObject, drives it by setting
 * Input values or calling UI handlers by hand, and reads the CrossPlatformInputManager axes or
 * transforms after World.Frames steps. Most input tests follow one shape: register, feed input,
 * step, check the axis values, then unregister, disable or destroy and check that the axis no
 * longer exists. The static Pointer is shared by every test and keeps whatever position a test
 * last gave it.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class InputCameraTests
{
    /// <summary>
    /// One event object is reused by every handler call in every test; only the touch-direction
    /// test sets its position, and the other handlers get whatever position it last held.
    /// </summary>
    private static readonly PointerEventData Pointer = new PointerEventData(EventSystem.current);

    private static T Control<T>() where T : MonoBehaviour
    {
        // The object is made inactive before the component is added, so Unity holds back the
        // component's Awake and OnEnable until SetActive(true); AutoRegister is therefore already
        // true when the enable-time code runs.
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T control = go.AddComponent<T>();
        // GetField finds only a public instance field, so for a type without AutoRegister it
        // returns null and the ?. skips the write.
        typeof(T).GetField("AutoRegister")?.SetValue(control, true);
        go.SetActive(true);
        return control;
    }

    // The tilt maps ±0.2 to ±1 (clamped) once registered; UnRegister removes the axes.
    [Fact]
    public void GSensorFeedsTiltOnlyWhileRegistered()
    {
        // Before Register, a frame with a tilted device must not create Horizontal. After it, x
        // 0.1 over the 0.2 range gives 0.5, and y -0.3 gives -1.5, clamped to -1.
        World.Reset();
        InputGSensor sensor = Control<InputGSensor>();
        Input.acceleration = new Vector3(0.1f, -0.3f, 0);
        World.Frames(1);
        Assert.False(CrossPlatformInputManager.AxisExists("Horizontal"));

        sensor.Register();
        World.Frames(1);
        Assert.Equal(0.5f, CrossPlatformInputManager.GetAxis("Horizontal"), 3);
        Assert.Equal(-1f, CrossPlatformInputManager.GetAxis("Vertical"), 3);
        // Turning off UseAxisValueX zeroes Horizontal on the next frame while the axis stays
        // registered.
        sensor.UseAxisValueX = false;
        World.Frames(1);
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Horizontal"));

        // No frame is stepped after UnRegister, so removing the axis happens at once.
        sensor.UnRegister();
        Assert.False(CrossPlatformInputManager.AxisExists("Horizontal"));
    }

    // The drag handlers and mouse position (2 % of the screen is full deflection), reset on drag end, axes gone on disable.
    [Fact]
    public void TouchDirectionFollowsTheDragWhileEnabled()
    {
        // Control already registers Mouse X at creation, before any drag. The drag starts at the
        // pointer's (100,100), but the frame reads Input.mousePosition. The offsets +19.2 and
        // -10.8 give ±0.5 when 2 % of the width is 38.4 and 2 % of the height is 21.6, which is a
        // 1920 by 1080 screen.
        World.Reset();
        InputTouchDirection control = Control<InputTouchDirection>();
        Assert.True(CrossPlatformInputManager.AxisExists("Mouse X"));

        Pointer.position = new Vector2(100, 100);
        control.OnBeginDrag(Pointer);
        Input.mousePosition = new Vector3(119.2f, 89.2f, 0);
        World.Frames(1);
        Assert.Equal(0.5f, CrossPlatformInputManager.GetAxis("Mouse X"), 3);
        Assert.Equal(-0.5f, CrossPlatformInputManager.GetAxis("Mouse Y"), 3);

        // OnEndDrag zeroes the axis without a frame being stepped, and disabling the object then
        // unregisters it.
        control.OnEndDrag(Pointer);
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Mouse X"));
        control.gameObject.SetActive(false);
        Assert.False(CrossPlatformInputManager.AxisExists("Mouse X"));
    }

    // One touch drags from where it went down, a second finger ends the drag; the finger left when the other
    // lifts starts a new drag from where it is, not from the mouse position.
    [Fact]
    public void TouchDragFollowsOneFinger()
    {
        // The first frame with one touch records where it went down. Moving to 80.8 is -19.2
        // pixels, half of the 38.4 full deflection, so Mouse X reads -0.5.
        World.Reset();
        InputTouchDrag control = Control<InputTouchDrag>();
        Input.touches = new[] { new Touch { position = new Vector2(100, 100) } };
        World.Frames(1);
        Input.touches = new[] { new Touch { position = new Vector2(80.8f, 100) } };
        World.Frames(1);
        Assert.Equal(-0.5f, CrossPlatformInputManager.GetAxis("Mouse X"), 3);

        // A second touch ends the drag, so both axes read 0 even though that finger sits far away.
        Input.touches = new[] { new Touch(), new Touch { position = new Vector2(500, 500) } };
        World.Frames(1);
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Mouse X"));
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Mouse Y"));

        // The mouse is put 400 pixels away from the remaining finger; Mouse X staying at 0 shows
        // that the new drag is anchored at the finger's own (500,500).
        Input.mousePosition = new Vector3(100, 100, 0);
        Input.touches = new[] { new Touch { position = new Vector2(500, 500) } };
        World.Frames(1);
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Mouse X"));

        // Object.Destroy removes the axis with no frame stepped in between.
        Object.Destroy(control.gameObject);
        Assert.False(CrossPlatformInputManager.AxisExists("Mouse X"));
    }

    // Two fingers spreading by 1 % of the screen height give +1 on the scroll axis; lifting one ends it.
    [Fact]
    public void TouchPinchFeedsTheScrollAxis()
    {
        World.Reset();
        // The first two-finger frame records a spread of 100 pixels. Growing it to 105.4 adds 5.4,
        // half of 10.8 (1 % of a 1080 height), so the scroll axis reads 0.5.
        InputTouchPinch control = Control<InputTouchPinch>();
        Input.touches = new[] { new Touch(), new Touch { position = new Vector2(100, 0) } };
        World.Frames(1);
        Input.touches = new[] { new Touch(), new Touch { position = new Vector2(105.4f, 0) } };
        World.Frames(1);
        Assert.Equal(0.5f, CrossPlatformInputManager.GetAxis("Mouse ScrollWheel"), 3);

        // Dropping to one touch sets the axis back to 0, but it stays registered until the object
        // is disabled.
        Input.touches = new[] { new Touch() };
        World.Frames(1);
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Mouse ScrollWheel"));
        control.gameObject.SetActive(false);
        Assert.False(CrossPlatformInputManager.AxisExists("Mouse ScrollWheel"));
    }

    // The two buttons' pointer down/up drive -1/0/+1; a lone button rests at the far end; UnRegister detaches them.
    [Fact]
    public void TwoButtonsDriveTheVerticalAxis()
    {
        // The control is built without Control<T>, so nothing registers until Register is called
        // after both buttons are assigned.
        World.Reset();
        InputUI2Button control = new GameObject("Pedals").AddComponent<InputUI2Button>();
        control.BtNegative = new GameObject("Brake").AddComponent<Button>();
        control.BtPositive = new GameObject("Throttle").AddComponent<Button>();
        control.Register();

        // Pointer events reach the buttons through their handler interfaces and change the axis at
        // once, with no frame stepped.
        control.BtPositive.GetComponent<IPointerDownHandler>().OnPointerDown(Pointer);
        Assert.Equal(1f, CrossPlatformInputManager.GetAxis("Vertical"));
        control.BtPositive.GetComponent<IPointerUpHandler>().OnPointerUp(Pointer);
        Assert.Equal(0f, CrossPlatformInputManager.GetAxis("Vertical"));
        control.BtNegative.GetComponent<IPointerDownHandler>().OnPointerDown(Pointer);
        Assert.Equal(-1f, CrossPlatformInputManager.GetAxis("Vertical"));

        // After UnRegister, releasing the brake must not bring the axis back.
        control.UnRegister();
        control.BtNegative.GetComponent<IPointerUpHandler>().OnPointerUp(Pointer);
        Assert.False(CrossPlatformInputManager.AxisExists("Vertical"));

        // With only the negative button, Register sets it up as a lone button; releasing it leaves
        // Vertical at +1, the opposite end from its own -1.
        control.BtPositive = null;
        control.Register();
        control.BtNegative.GetComponent<IPointerUpHandler>().OnPointerUp(Pointer);
        Assert.Equal(1f, CrossPlatformInputManager.GetAxis("Vertical"));
    }

    // The slider's value maps onto Min..Max each frame; releasing it snaps it back to the centre.
    [Fact]
    public void SliderFeedsItsAxisAndRecentresOnRelease()
    {
        World.Reset();
        // Sd is non-public, so the test writes it through reflection before Register.
        InputUISlider control = new GameObject("Steer").AddComponent<InputUISlider>();
        Slider slider = new GameObject("Slider").AddComponent<Slider>();
        typeof(InputUISlider).GetField("Sd", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(control, slider);
        control.Min = 0;
        control.Max = 10;
        control.Register();
        // A value of 0.75 on the range Min 0 to Max 10 gives 7.5 after one frame.
        slider.value = 0.75f;
        World.Frames(1);
        Assert.Equal(7.5f, CrossPlatformInputManager.GetAxis("Slider"), 3);

        // Releasing the slider sets its value to 0.5, which the next frame maps to the midpoint,
        // 5.
        slider.GetComponent<IPointerUpHandler>().OnPointerUp(Pointer);
        World.Frames(1);
        Assert.Equal(0.5f, slider.value);
        Assert.Equal(5f, CrossPlatformInputManager.GetAxis("Slider"), 3);
        control.UnRegister();
        Assert.False(CrossPlatformInputManager.AxisExists("Slider"));
    }

    private static T Rig<T>(Transform parent, string name) where T : CameraRig
    {
        // Each rig gets a Pivot child and a Camera under that pivot, and both references are set
        // before any frame is stepped.
        T rig = World.Child(parent, name).gameObject.AddComponent<T>();
        rig.PivotObj = World.Child(rig.transform, "Pivot");
        rig.CamraObj = World.Child(rig.PivotObj, "Camera");
        return rig;
    }

    // One rig at a time; a drag in Vehicle moves to the orbit rig turned by Mouse_X/Y, and
    // ReturnAutoCamDelay seconds after release the auto rig takes the orbit's pose; Show stays on the orbit rig.
    [Fact]
    public void CameraManagerSwitchesRigsAndReturnsToTheAutoRigAfterADrag()
    {
        // After one frame the manager has turned off all three rigs, before any state is chosen.
        World.Reset();
        GameObject root = new GameObject("Cameras");
        FreeLookCam orbit = Rig<FreeLookCam>(root.transform, "FreeLookCameraRig");
        AutoCam auto = Rig<AutoCam>(root.transform, "MultipurposeCameraRig");
        LookatTarget cctv = World.Child(root.transform, "CctvCamera").gameObject.AddComponent<LookatTarget>();
        CameraManager manager = root.AddComponent<CameraManager>();
        World.Frames(1);
        Assert.False(orbit.gameObject.activeSelf || auto.gameObject.activeSelf || cctv.gameObject.activeSelf);

        Transform car = new GameObject("Car").transform;
        // SetTarget hands the same transform to every rig, including the look-at camera.
        manager.SetTarget(car);
        Assert.True(orbit.Target == car && auto.Target == car && cctv.Target == car);
        manager.SwitchState(CameraManager.State.Vehicle);
        Assert.True(auto.gameObject.activeSelf);
        Assert.False(orbit.gameObject.activeSelf);

        // This pose is set on the auto rig so the switch can be seen copying it: after
        // ToggleFreeLook, the orbit rig has the same pivot offset (0,2,-4) and yaw of 30, and it
        // locks the cursor.
        auto.transform.localRotation = Quaternion.Euler(0, 30, 0);
        auto.PivotObj.localPosition = new Vector3(0, 2, -4);
        manager.UserRigInput.ToggleFreeLook = true;
        World.Frames(1);
        Assert.Equal(CameraManager.CamType.FreeLook, manager._currentType);
        Assert.False(auto.gameObject.activeSelf);
        Assert.True(orbit.Input.CursorLocked);
        Assert.Equal(new Vector3(0, 2, -4), orbit.PivotObj.localPosition);
        Assert.Equal(30f, orbit.transform.localEulerAngles.y, 2);
        // A Mouse_X of 3 shows up unchanged as the orbit input's Rotation.x one frame later.
        manager.UserRigInput.Mouse_X = 3;
        World.Frames(1);
        Assert.Equal(3f, orbit.Input.Rotation.x);

        // After release, the rotation input is back to 0 within 56 frames while the orbit rig is
        // still shown. Six frames later the auto rig is back, holding the orbit's rotation so the
        // view does not jump.
        manager.UserRigInput.ToggleFreeLook = false;
        World.Frames(56);
        Assert.Equal(0f, orbit.Input.Rotation.x);
        Assert.True(orbit.gameObject.activeSelf);
        World.Frames(6);
        Assert.True(auto.gameObject.activeSelf);
        Assert.False(orbit.gameObject.activeSelf);
        Assert.Equal(orbit.transform.localRotation, auto.transform.localRotation);

        // In Show state, a toggle followed by 90 frames of no input still leaves the orbit rig on,
        // with no return to the auto rig within those frames.
        manager.SwitchState(CameraManager.State.Show);
        manager.UserRigInput.ToggleFreeLook = true;
        World.Frames(1);
        manager.UserRigInput.ToggleFreeLook = false;
        World.Frames(90);
        Assert.True(orbit.gameObject.activeSelf);
        Assert.False(auto.gameObject.activeSelf);
    }

    // SceneOrbit turns its scene and zooms its pivot from the Mouse X and Mouse ScrollWheel axes and moves the camera to the chosen spot.
    [Fact]
    public void SceneOrbitTurnsAndZoomsFromItsAxes()
    {
        World.Reset();
        // The pivot, the two rotation levels and the camera are wired by hand. The two spots lie
        // 10 units behind the origin and 10 units to its right.
        SceneOrbit orbit = new GameObject("Garage").AddComponent<SceneOrbit>();
        orbit.PivotObj = World.Child(orbit.transform, "Pivot");
        orbit.RotXObj = World.Child(orbit.PivotObj, "RotX");
        orbit.RotYObj = World.Child(orbit.RotXObj, "RotY");
        orbit.CameraObj = World.Child(orbit.transform, "MenuCamera");
        orbit.DP_Cameras = new[] { World.Child(orbit.transform, "Spot0"), World.Child(orbit.transform, "Spot1") };
        orbit.DP_Cameras[0].position = new Vector3(0, 0, -10);
        orbit.DP_Cameras[1].position = new Vector3(10, 0, 0);
        // With no Mouse axes registered, five frames leave the pivot at the origin and the scene
        // unturned.
        World.Frames(5);
        Assert.Equal(Vector3.zero, orbit.PivotObj.position);
        Assert.Equal(0f, orbit.RotYObj.localEulerAngles.y);

        // Both axes are registered directly with the manager and held at 1, with no control behind
        // them.
        CrossPlatformInputManager.VirtualAxis turn = new CrossPlatformInputManager.VirtualAxis("Mouse X");
        CrossPlatformInputManager.VirtualAxis zoom = new CrossPlatformInputManager.VirtualAxis("Mouse ScrollWheel");
        CrossPlatformInputManager.RegisterVirtualAxis(turn);
        CrossPlatformInputManager.RegisterVirtualAxis(zoom);
        turn.Update(1);
        zoom.Update(1);
        // Choosing spot 1 at (10,0,0) carries the camera and the pivot toward positive x over the
        // 20 frames, while the yaw, which Unity reports in the 0 to 360 range, ends above 180.
        orbit.SwitchDPCamera(1);
        World.Frames(20);

        Assert.True(orbit.RotYObj.localEulerAngles.y > 180);
        Assert.True(orbit.PivotObj.position.x > 0);
        Assert.Equal(1, orbit.CameraIndex);
        Assert.True(orbit.CameraObj.position.x > 0);
    }

    // A billboard faces Camera.main (its forward against the camera's view), or away with reverseFace.
    [Fact]
    public void BillboardFacesTheMainCamera()
    {
        // Camera.main finds the camera by its MainCamera tag, so the tag is set before the
        // billboard's first frame.
        World.Reset();
        GameObject camera = new GameObject("Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.rotation = Quaternion.Euler(20, 40, 0);
        Billboard billboard = new GameObject("Label").AddComponent<Billboard>();
        billboard.transform.position = new Vector3(1, 2, 3);
        World.Frames(1);
        // The billboard's forward is the negation of the camera's forward, and their up vectors
        // match, both within 1e-4.
        Assert.True((billboard.transform.forward + camera.transform.forward).magnitude < 1e-4f);
        Assert.True((billboard.transform.up - camera.transform.up).magnitude < 1e-4f);

        // With reverseFace on, the billboard flips so its forward matches the camera's.
        billboard.reverseFace = true;
        World.Frames(1);
        Assert.True((billboard.transform.forward - camera.transform.forward).magnitude < 1e-4f);
    }
}
