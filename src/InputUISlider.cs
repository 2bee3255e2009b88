/*
 * Maps a UI Slider's position onto a virtual axis. Each frame Update rescales Sd.value from 0..1
 * onto Min..Max and writes it to the axis. Releasing the pointer on the slider calls Reset, which
 * snaps the handle to the middle. Register and UnRegister add and remove the axis together with
 * the pointer and value listeners.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;
using Base;
using UnityEngine.EventSystems;

public class InputUISlider : MonoBehaviour {
	[SerializeField]
	private Slider Sd;

	private CrossPlatformInputManager.VirtualAxis _virtualAxis;

	private float _axisValue = 0;

	public string AxisName = "Slider";
	public float Min = -1f;
	public float Max = 1f;

	public void Register() {
		if (!string.IsNullOrEmpty (AxisName)) {
			if (_virtualAxis == null) {
				_virtualAxis = new CrossPlatformInputManager.VirtualAxis (AxisName);
				CrossPlatformInputManager.RegisterVirtualAxis (_virtualAxis);
				ObjectEventListener.Get (Sd.gameObject).PointerDownEvent += OnSdPointerDown;
				ObjectEventListener.Get (Sd.gameObject).PointerUpEvent += OnSdPointerUp;
				Sd.onValueChanged.AddListener (OnSdValueChanged);
			}			
		}
	}

	public void UnRegister() {
		if (CrossPlatformInputManager.AxisExists (AxisName))
			CrossPlatformInputManager.UnRegisterVirtualAxis (AxisName);
		_virtualAxis = null;
		ObjectEventListener.Get (Sd.gameObject).PointerDownEvent -= OnSdPointerDown;
		ObjectEventListener.Get (Sd.gameObject).PointerUpEvent -= OnSdPointerUp;
		Sd.onValueChanged.RemoveListener (OnSdValueChanged);
	}

	public void Reset() {
		_axisValue = 0f;
		// The midpoint of 0..1 maps to the middle of Min..Max, which is 0 with the defaults.
		Sd.value = 0.5f;
		UpdateVirtualAxes (_axisValue);
	}

	void OnEnable() {
	}

	void OnDisable() {
	}

	void Start() {
		
	}

	void Update() {
		
		// With the defaults, a slider value of 0.25 gives -0.5.
		_axisValue = Mathf.Lerp (Min, Max, Mathf.InverseLerp (0, 1, Sd.value));

		UpdateVirtualAxes (_axisValue);
	}

	void UpdateVirtualAxes(float value) {
		if (_virtualAxis != null) {
			_virtualAxis.Update(value);
		}
	}

	void OnSdPointerDown(Transform tf, PointerEventData data) {
	}

	void OnSdPointerUp(Transform tf, PointerEventData data) {
		Reset ();
	}

	void OnSdValueChanged(float value) {
		_axisValue = Mathf.Lerp (-1f, 1f, Mathf.InverseLerp (0, 1, value));
	}


}
