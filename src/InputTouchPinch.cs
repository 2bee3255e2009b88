/*
 * Turns a two-finger pinch into one virtual axis, registered whenever the component is enabled and
 * removed when it is disabled. Update starts a pinch on the frame the touch count changes to two
 * and records the finger distance as a baseline. It keeps updating while more than one finger is
 * down and zeroes the axis once fewer remain.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Basic touch pad control for touchscreen devices.
/// </summary>
public class InputTouchPinch : MonoBehaviour {
	private CrossPlatformInputManager.VirtualAxis _pinchVirtualAxis;

	public string PinchAxisName = "Mouse ScrollWheel";

	private float _axisValue = 0f;

	private float TouchRangeOfScreen = 0.01f;
	private float _pinchCurrent = 0f;

	private int _lastFrameTouchCount = 0;
	private bool _pinching = false;

	public void Register() {
		Debug.Log ("[InputTouchPinch.Register]");
		if (!string.IsNullOrEmpty (PinchAxisName)) {
			if (_pinchVirtualAxis == null) {
				_pinchVirtualAxis = new CrossPlatformInputManager.VirtualAxis (PinchAxisName);
				CrossPlatformInputManager.RegisterVirtualAxis (_pinchVirtualAxis);
			}
		}
	}

	public void UnRegister() {
		if (CrossPlatformInputManager.AxisExists (PinchAxisName))
			CrossPlatformInputManager.UnRegisterVirtualAxis (PinchAxisName);
		_pinchVirtualAxis = null;
	}

	void OnEnable() {
		Register ();
	}

	void OnDisable() {
		UnRegister ();
	}

	void Start() {
	}

	void Update() {
		if (Input.touchCount == 2 && _lastFrameTouchCount != Input.touchCount) {
			_pinching = true;
			// Spreading the fingers beyond this baseline gives positive values, and closing them
			// gives negative ones.
			_pinchCurrent = Vector3.Distance (Input.GetTouch(0).position, Input.GetTouch(1).position);
			OnPinchStart ();
		}

		if (_pinching) {
			if (Input.touchCount > 1) {
				OnPinchUpdate (Vector3.Distance (Input.GetTouch(0).position, Input.GetTouch(1).position));
			} else {
				_pinching = false;
				OnPinchEnd ();
			}
		}

		_lastFrameTouchCount = Input.touchCount;
	}

	void OnPinchStart() {
	}

	void OnPinchUpdate(float current) {
		// A full deflection is 1 percent of screen height. At 1000 px, a 5 px spread past the
		// baseline maps to 0.75, then 0.5, and 10 px or more maps to 1.
		float range = Screen.height * TouchRangeOfScreen;
		float diff = current - _pinchCurrent;
		float lerpValue = Mathf.InverseLerp (-range, range, diff);
		_axisValue = Mathf.Lerp (-1f, 1f, lerpValue);
		UpdateVirtualAxes (_axisValue);

		// The baseline closes a tenth of the gap each frame, so a steady distance drifts back to
		// zero at a rate set by frame count rather than time.
		_pinchCurrent = Mathf.Lerp (_pinchCurrent, current, 0.1f);
	}

	void OnPinchEnd() {
		_axisValue = 0f;
		UpdateVirtualAxes (_axisValue);
	}

	void UpdateVirtualAxes(float value) {
		// An empty PinchAxisName leaves the axis unregistered, and the value goes nowhere.
		if (_pinchVirtualAxis != null) {
			_pinchVirtualAxis.Update (value);
		}
	}
}
