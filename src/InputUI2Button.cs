/*
 * Drives one virtual axis from two UI buttons: pressing the negative button sets -1, pressing the
 * positive one sets +1, and releasing either sets 0. Register creates the axis and subscribes to
 * each assigned button's pointer events through ObjectEventListener. UnRegister removes the axis
 * and those subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Base;
using UnityEngine.EventSystems;

public class InputUI2Button : MonoBehaviour {
	public Button BtNegative;
	public Button BtPositive;

	private CrossPlatformInputManager.VirtualAxis _verticalVirtualAxis; /// Virtual Vertical Axis.

	public string VerticalAxisName = "Vertical"; /// Controls the name of the vertical axis.

	public void Register() {
		if (!string.IsNullOrEmpty (VerticalAxisName)) {
			// Button subscriptions are added only when the axis is newly created, so repeated
			// Register calls do not attach the handlers twice.
			if (_verticalVirtualAxis == null) {
				_verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis (VerticalAxisName);
				CrossPlatformInputManager.RegisterVirtualAxis (_verticalVirtualAxis);

				if (BtNegative != null) {
					ObjectEventListener.Get (BtNegative.gameObject).PointerDownEvent += OnBtNegativeDown;
					ObjectEventListener.Get (BtNegative.gameObject).PointerUpEvent += OnBtNegativeUp;
				}
				if (BtPositive != null) {
					ObjectEventListener.Get (BtPositive.gameObject).PointerDownEvent += OnBtPositiveDown;
					ObjectEventListener.Get (BtPositive.gameObject).PointerUpEvent += OnBtPositiveUp;
				}
			}			
		}
	}

	public void UnRegister() {
		if (CrossPlatformInputManager.AxisExists (VerticalAxisName))
			CrossPlatformInputManager.UnRegisterVirtualAxis (VerticalAxisName);
		_verticalVirtualAxis = null;

		if (BtNegative != null) {
			ObjectEventListener.Get (BtNegative.gameObject).PointerDownEvent -= OnBtNegativeDown;
			ObjectEventListener.Get (BtNegative.gameObject).PointerUpEvent -= OnBtNegativeUp;
		}
		if (BtPositive != null) {
			ObjectEventListener.Get (BtPositive.gameObject).PointerDownEvent -= OnBtPositiveDown;
			ObjectEventListener.Get (BtPositive.gameObject).PointerUpEvent -= OnBtPositiveUp;
		}
	}

	public void Reset() {
		// This writes directly to the axis, so it expects Register to have created it.
		_verticalVirtualAxis.Update(0f);
	}

	void OnEnable() {
	}

	void OnDisable() {
	}

	void Start() {
		
	}

	void OnBtNegativeDown(Transform tf, PointerEventData data) {
		_verticalVirtualAxis.Update(-1f);
	}

	void OnBtNegativeUp(Transform tf, PointerEventData data) {
		_verticalVirtualAxis.Update(0f);
		// When only the negative button is assigned, releasing it leaves the axis at 1 rather than
		// 0.
		if (BtPositive == null) {
			_verticalVirtualAxis.Update (1);
		}
	}

	void OnBtPositiveDown(Transform tf, PointerEventData data) {
		_verticalVirtualAxis.Update(1f);
	}

	void OnBtPositiveUp(Transform tf, PointerEventData data) {
		_verticalVirtualAxis.Update(0f);
		// When no negative button is assigned, releasing the positive one leaves the axis at -1.
		if (BtNegative == null) {
			_verticalVirtualAxis.Update (-1);
		}
	}
}
