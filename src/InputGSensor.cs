/*
 * Turns device tilt into virtual axis values. Each frame Update reads the accelerometer, maps each
 * enabled component onto -1..1, and pushes the pair to whichever virtual axes Register created.
 * The enable hooks are empty, so Register and UnRegister must be called from elsewhere. Until
 * Register runs, the values are computed but written nowhere.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class InputGSensor : MonoBehaviour {
	private CrossPlatformInputManager.VirtualAxis _horizontalVirtualAxis;
	private CrossPlatformInputManager.VirtualAxis _verticalVirtualAxis;
	public bool UseAxisValueX = true;
	public bool UseAxisValueY = true;

	public string HorizontalAxisName = "Horizontal"; /// Controls the name of the horizontal axis.
	public string VerticalAxisName = "Vertical"; /// Controls the name of the vertical axis.

	private Vector2 _axisValue = Vector2.zero;

	/// <summary>
	/// Creates each named axis only once, so a second call leaves existing axes as they are. An
	/// empty name skips that axis.
	/// </summary>
	public void Register() {
		if (!string.IsNullOrEmpty (HorizontalAxisName)) {
			if (_horizontalVirtualAxis == null) {
				_horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis (HorizontalAxisName);
				CrossPlatformInputManager.RegisterVirtualAxis (_horizontalVirtualAxis);
			}
		}

		if (!string.IsNullOrEmpty (VerticalAxisName)) {
			if (_verticalVirtualAxis == null) {
				_verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis (VerticalAxisName);
				CrossPlatformInputManager.RegisterVirtualAxis (_verticalVirtualAxis);
			}
		}
	}

	public void UnRegister() {
		if (CrossPlatformInputManager.AxisExists (HorizontalAxisName))
			CrossPlatformInputManager.UnRegisterVirtualAxis (HorizontalAxisName);
		_horizontalVirtualAxis = null;
		if (CrossPlatformInputManager.AxisExists (VerticalAxisName))
			CrossPlatformInputManager.UnRegisterVirtualAxis (VerticalAxisName);
		_verticalVirtualAxis = null;
	}

	public void Reset() {
		_axisValue = Vector2.zero;
		UpdateVirtualAxes (_axisValue);
	}

	void OnEnable() {
	}

	void OnDisable() {
	}

	void Start() {
	}

	void Update() {
		// Tilt from -0.2 to 0.2 spans the whole range, and InverseLerp clamps beyond it:
		// acceleration.x 0.1 gives 0.75, then 0.5, while 0.3 gives 1. A disabled component sends
		// 0.
		_axisValue.x = UseAxisValueX ? Mathf.Lerp (-1f, 1f, Mathf.InverseLerp (-0.2f, 0.2f, Input.acceleration.x)) : 0f;
		_axisValue.y = UseAxisValueY ?Mathf.Lerp (-1f, 1f, Mathf.InverseLerp (-0.2f, 0.2f, Input.acceleration.y)) : 0f;
		UpdateVirtualAxes (_axisValue);
	}

	void UpdateVirtualAxes(Vector2 value) {
		if (_horizontalVirtualAxis != null) {
			_horizontalVirtualAxis.Update (value.x);
		}

		if (_verticalVirtualAxis != null) {
			_verticalVirtualAxis.Update (value.y);
		}
	}
}
