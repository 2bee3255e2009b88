/*
 * Turns a drag that starts on a UI Image into a joystick-like pair of virtual axes. OnBeginDrag
 * sets a flag and an anchor point. Update then samples the first touch on Android and iPhone, or
 * the mouse elsewhere. OnDragUpdate writes the offset from the anchor to the axes and eases the
 * anchor toward the pointer, so a pointer held still drifts back to zero. OnEndDrag zeroes the
 * axes. With AutoRegister on, enabling and disabling the component registers and unregisters the
 * axes.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent (typeof(Image))]
public class InputTouchDirection : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public bool AutoRegister = false;

	private CrossPlatformInputManager.VirtualAxis _horizontalVirtualAxis;
	private CrossPlatformInputManager.VirtualAxis _verticalVirtualAxis;

	public string HorizontalAxisName = "Mouse X"; /// Controls the name of the horizontal axis.
	public string VerticalAxisName = "Mouse Y"; /// Controls the name of the vertical axis.

	private bool _dragStart = false;
	private Vector2 _axisValue = Vector2.zero;
	private Vector2 _dragPosCurrent = Vector2.zero;

	/// <summary>
	/// This is the fraction of screen size that counts as a full deflection, and Register turns it
	/// into pixel ranges.
	/// </summary>
	private float TouchRangeOfScreen = 0.02f;
	private float _touchRangeHorizontal = 0f;
	private float _touchRangeVertical = 0f;

	private float Delay = 5f;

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

		// The pixel ranges are computed only here, so any drag before Register uses the zero
		// defaults.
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
		Reset ();
	}

	void OnDisable() {
		if (AutoRegister) {
			UnRegister ();
		}
	}

	void Start() {
	}

	public void OnBeginDrag(PointerEventData eventData) {
		_dragStart = true;
		_dragPosCurrent = eventData.position;
	}

	public void OnDrag(PointerEventData eventData) {
	}

	public void OnEndDrag(PointerEventData eventData) {
		_dragStart = false;
		Reset ();
	}

	public void Update() {
		if (_dragStart) {
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				OnDragUpdate (Input.GetTouch (0).position);
			} else {
				OnDragUpdate (Input.mousePosition);
			}
		}
	}

	void OnDragUpdate(Vector2 current) {
		// The offset is mapped from plus or minus the range onto -1..1 and clamped. With
		// Screen.width 1000 the range is 20 px, so a 10 px offset gives 0.75, then 0.5.
		_axisValue.x = Mathf.Lerp (-1f, 1f, Mathf.InverseLerp (-_touchRangeHorizontal, _touchRangeHorizontal, current.x - _dragPosCurrent.x));
		_axisValue.y = Mathf.Lerp (-1f, 1f, Mathf.InverseLerp (-_touchRangeVertical, _touchRangeVertical, current.y - _dragPosCurrent.y));
		UpdateVirtualAxes (_axisValue);

		// Each frame the anchor closes Delay times deltaTime of the gap, about 8 percent at 60
		// fps. Vector2.Lerp clamps, so a frame of 0.2 s or longer snaps the anchor onto the
		// pointer.
		_dragPosCurrent = Vector2.Lerp (_dragPosCurrent, current, Delay * Time.deltaTime);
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
