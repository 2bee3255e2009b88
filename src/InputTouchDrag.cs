/*
 * Polls touches, with no UI event handlers, to drive two virtual axes from a one-finger drag.
 * Update starts a drag on the frame the touch count changes to exactly one, anchoring at that
 * touch. While one finger stays down it feeds the touch to OnDragUpdate, and it ends the drag with
 * zeroed axes as soon as the count changes. OnDragUpdate maps the offset from an easing anchor
 * onto -1..1, so a finger held still lets the value fall back toward zero. Mouse input is not
 * read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Basic touch pad control for touchscreen devices.
/// </summary>
public class InputTouchDrag : MonoBehaviour {
	public bool AutoRegister = false;

	private CrossPlatformInputManager.VirtualAxis _horizontalVirtualAxis; /// Virtual Horizontal Axis.
	private CrossPlatformInputManager.VirtualAxis _verticalVirtualAxis; /// Virtual Vertical Axis.

	public string HorizontalAxisName = "Mouse X"; /// Controls the name of the horizontal axis.
	public string VerticalAxisName = "Mouse Y"; /// Controls the name of the vertical axis.

	private bool _dragStart = false;

	private Vector2 _axisValue = Vector2.zero;
	private Vector2 _dragPosCurrent = Vector2.zero;
	private float TouchRangeOfScreen = 0.02f;
	private float _touchRangeHorizontal = 0f;
	private float _touchRangeVertical = 0f;

	private float Delay = 5f;

	/// <summary>
	/// This holds the touch count from the previous frame. Comparing against it means only the
	/// change to one finger starts a drag, not every frame that has one finger.
	/// </summary>
	private int _lastFrameTouchCount = 0;
	private bool _mouseButtonDown0 = false;

	public void Reset() {
		_dragStart = false;
		_dragPosCurrent = Vector2.zero;
		_axisValue = Vector2.zero;
		UpdateVirtualAxes (_axisValue);
	}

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

		// The full-deflection ranges, 2 percent of each screen side, are set only here, and
		// OnEnable calls Register only when AutoRegister is set.
		_touchRangeHorizontal = Screen.width * TouchRangeOfScreen;
		_touchRangeVertical = Screen.height * TouchRangeOfScreen;
	}

	public void UnRegister() {
		if (CrossPlatformInputManager.AxisExists (HorizontalAxisName))
			CrossPlatformInputManager.UnRegisterVirtualAxis (HorizontalAxisName);
		_horizontalVirtualAxis = null;
		if (CrossPlatformInputManager.AxisExists (VerticalAxisName))
			CrossPlatformInputManager.UnRegisterVirtualAxis (VerticalAxisName);
		_verticalVirtualAxis = null;
	}

	void OnEnable() {
		if (AutoRegister) {
			Register ();
		}
	}

	void OnDisable() {
		if (AutoRegister) {
			UnRegister ();
		}
	}

	void Start() {
	}

	void Update() {
		if (Input.touchCount == 1 && _lastFrameTouchCount != Input.touchCount) {
			_dragStart = true;
			// The anchor is the touch that the updates below read.
			_dragPosCurrent = Input.GetTouch(0).position;
		}

		if (_dragStart) {
			if (Input.touchCount == 1) {
				OnDragUpdate (Input.GetTouch(0).position);
			} else {
				// Adding a second finger or lifting the finger both end the drag. A later return
				// to one finger starts a new drag with a fresh anchor.
				_dragStart = false;
				OnDragEnd ();
			}
		}
			
		_lastFrameTouchCount = Input.touchCount;
	}

	void OnDragUpdate(Vector2 current) {
		_axisValue.x = Mathf.Lerp (-1f, 1f, Mathf.InverseLerp (-_touchRangeHorizontal, _touchRangeHorizontal, current.x - _dragPosCurrent.x));
		_axisValue.y = Mathf.Lerp (-1f, 1f, Mathf.InverseLerp (-_touchRangeVertical, _touchRangeVertical, current.y - _dragPosCurrent.y));
		UpdateVirtualAxes (_axisValue);

		// The anchor moves Delay times deltaTime of the way to the touch each frame, clamped at
		// the whole gap, so a steady touch decays toward zero.
		_dragPosCurrent = Vector2.Lerp (_dragPosCurrent, current, Delay * Time.deltaTime);
	}

	void OnDragEnd() {
		Reset ();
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
