/*
 * Builds and drives one car in the scene from a CarSetting. Init or InitAsync copies the setting
 * and derives per-gear threshold speeds. Init then runs Create → OnCreate → OnCreateCompleted →
 * OnAllCompleted, which loads or reuses the model, wires the body, chassis, wheels and mirrors,
 * builds the controllers and effect and audio managers, and fires the creation callback. After
 * that, each OnIdle picks the gear from speed, eases engine RPM, runs the active controller, turns
 * input into acceleration and deceleration, and then sways the body and spins and steers the
 * wheels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Base;

public class Car : DynamicObject
{
	public CarEffectManager EffectMgr;
	public CarAudioManager AudioMgr;

	//-----------------------
	[SerializeField]
	private bool ShowDebugInfo;
	public bool CanControl;
	[SerializeField]
	public CarSetting Setting;

	/// <summary>
	/// Threshold speed at which each gear starts, computed as TopSpeed × GearSpeedRatios[i]. For
	/// example, TopSpeed 200 with ratios {0, 0, 0.3, 0.6, 1} gives {0, 0, 60, 120, 200}. OnIdle
	/// reads index 1, so at least two entries are needed.
	/// </summary>
	public float[] GearSpeeds;

	public Transform TfCar;
	public Transform TfBody;
	public Transform TfChassis;
	public Transform TfCenterOfMass;
	/// <summary>
	/// Wheel pivots in the order left-front, right-front, left-rear, right-rear; UpdateWheels
	/// steers only indices 0 and 1, so this order must hold.
	/// </summary>
	public List<Transform> D_Wheels;
	/// <summary>
	/// Largest vertical bounds size of the wheel mesh and its children, used as the rolling
	/// diameter in UpdateWheels.
	/// </summary>
	public float WheelDiameter;	//车轮直径
	public Action<Car> ImpactCarEvent;
	public Action<Transform> ImpactOtherEvent;
	public Action<PassCfgInfo> ImpactPassPointEvent;

	/////////////////////
	public float MotorRPM;//当前引擎转速

	private Action<CreateCarResult> _carCallback;
	private CreateCarResult _result;
	private CarAsyncRequest _request = new CarAsyncRequest();

	private AsyncRequest _loadRequest;

	private CarControl[] _controls;
	private ViewSettingManager _viewSettingMgr;
	private Animator _animator;
	private bool _braking = false;

	/// <summary>
	/// Default sway gains, used when the model has no ViewSettingManager; UpdateAction otherwise
	/// takes the current view setting's values.
	/// </summary>
	private float BodyVerticalOffset = 2;
	private float BodyHorizontalOffset = 10;
	private float ChassisHorizontalOffset = 5;
	private float _desiredBodyXDeg;
	private float _desiredBodyZDeg;
	private float _desiredChassisYDeg;
	/// <summary>
	/// Fraction of the remaining angle covered per update by the body and chassis LerpAngle easing.
	/// </summary>
	private float Delay = 0.1f;
	private float _wheelRotateAroundX;
	private float _wheelRotateAroundY;
	/// <summary>
	/// Maximum front-wheel steer angle in degrees, either side.
	/// </summary>
	private float _angleMax = 5f;

	#region Interface

	/// <summary>
	/// Prepares the same state as Init but does not load the model; it only records the callback
	/// and state for OnAllCompleted and returns the request whose Progress and IsDone OnCreate
	/// finishes.
	/// </summary>
	public CarAsyncRequest InitAsync(int uid, CarSetting setting, Action<CreateCarResult> carCallback, object state)
	{
		UID = uid;
		Setting = new CarSetting();
		Setting.Clone(setting);
		CurAttribute.SpeedMax = Setting.Attribute.TopSpeed;
		CurAttribute.SpeedMin = Setting.SpeedMin;
		CurAttribute.Handling = Setting.Attribute.Handling;
		IsPlayer = Setting.IsPlayer;
		_carCallback = carCallback;

		_result = new CreateCarResult();
		_result.AsyncState = state;
		_result.UID = uid;

		_request.UID = uid;
		_request.Progress = 0.0f;
		_request.IsDone = false;

		IsStart = false;

		GearSpeeds = new float[Setting.Attribute.GearSpeedRatios.Length];
		for (var i = 0; i < Setting.Attribute.GearSpeedRatios.Length; ++i)
		{
			GearSpeeds[i] = Setting.Attribute.TopSpeed * Setting.Attribute.GearSpeedRatios[i];
		}

		return _request;
	}

	/// <summary>
	/// Synchronous setup: ThisTransform must be given here because Create looks up or parents the
	/// model under it, and Create runs the whole creation chain before returning.
	/// </summary>
	public bool Init(int uid, CarSetting setting, Transform transform)
	{
		UID = uid;
		Setting = new CarSetting();
		Setting.Clone(setting);
		CurAttribute.SpeedMax = Setting.Attribute.TopSpeed;
		CurAttribute.SpeedMin = Setting.SpeedMin;
		CurAttribute.Handling = Setting.Attribute.Handling;
		IsPlayer = Setting.IsPlayer;
		ThisTransform = transform;
		IsStart = false;

		GearSpeeds = new float[Setting.Attribute.GearSpeedRatios.Length];
		for (var i = 0; i < Setting.Attribute.GearSpeedRatios.Length; ++i)
		{
			GearSpeeds[i] = Setting.Attribute.TopSpeed * Setting.Attribute.GearSpeedRatios[i];
		}

		Create();
		return true;
	}

	public void UnInit()
	{
	}

	public void ChangeColor(Color paintColor)
	{
		// Only the "exterior/paint" child is tinted; every material instance on its renderer gets
		// the color, and a model without that child is left unchanged.
		Transform paint = TfBody.Find("exterior/paint");
		if (paint != null)
		{
			Renderer rend = paint.GetComponent<MeshRenderer>();
			Material[] materials = rend.materials;
			for (int n = 0; n < materials.Length; ++n)
			{
				materials[n].SetColor("_Color", paintColor);
			}
		}
	}
    
	/// <summary>
	/// Invincible mode turns detection and collision off, so on=true disables both; the animator
	/// flag is only set when the model has an Animator.
	/// </summary>
	public void ToggleInvincible(bool on)
	{
		if (_animator != null)
		{
			_animator.SetBool("invincible", on);
		}

		ToggleDetection(!on);
		ToggleCollision(!on);
	}

	public override void OnIdle()
	{
		// Load progress is scaled into 0–0.9, leaving the final step to OnCreate, which sets 1.0
		// and IsDone.
		if (_loadRequest != null)
		{
			if (_loadRequest.IsDone)
			{
				_request.Progress = 0.9f;
				_loadRequest = null;
			}
			else
			{
				_request.Progress = _loadRequest.Progress * 0.9f;
			}
		}

		// Any speed up to the second threshold counts as gear 0, and anything at or past the last
		// threshold is the top gear; otherwise the bracket search below picks i with GearSpeeds[i]
		// ≤ speed < GearSpeeds[i+1], so speed 90 with {0, 0, 60, 120, 200} gives gear 2.
		if (CurStatus.Speed <= GearSpeeds[1])//1档速度是0
		{
			CurStatus.Gear = 0;
		}
		else if (CurStatus.Speed >= GearSpeeds[GearSpeeds.Length - 1])
		{
			CurStatus.Gear = GearSpeeds.Length - 1;
		}
		else
		{
			for (var i = 0; i < GearSpeeds.Length - 1; ++i)
			{
				if (CurStatus.Speed >= GearSpeeds[i] && CurStatus.Speed < GearSpeeds[i + 1])
				{
					CurStatus.Gear = i;
					break;
				}
			}
		}

		// RPM rises in even steps per gear and sweeps from that base to the shift RPM across the
		// gear's speed bracket. With idle 1000, shift 6000, five gears, gear 2 and speed 90: base
		// = 1000 + 2×5000/5 = 3000, t = (90−60)/(120−60) = 0.5, so the target is 4500. The top
		// gear pins the target at the shift RPM, which also keeps the index GearSpeeds[Gear+1] in
		// range.
		float baseRPM = Setting.Attribute.MotorIdleRPM + CurStatus.Gear * (Setting.Attribute.MotorShiftGearRPM - Setting.Attribute.MotorIdleRPM) / GearSpeeds.Length;
		float curRPM = CurStatus.Gear >= GearSpeeds.Length - 1 ? Setting.Attribute.MotorShiftGearRPM : Mathf.Lerp(baseRPM, Setting.Attribute.MotorShiftGearRPM, Mathf.InverseLerp(GearSpeeds[CurStatus.Gear], GearSpeeds[CurStatus.Gear + 1], CurStatus.Speed));
		// Moves 20% of the way to the target each call, so RPM glides rather than jumping on gear
		// changes. This and the gear pick run before the IsStart check, so they still update while
		// the car is not started.
		MotorRPM = Mathf.Lerp(MotorRPM, curRPM, 0.2f);

		if (!IsStart)
		{
			return;
		}

		base.OnIdle();

		// MAX means no controller; otherwise the enum value indexes the array built in OnCreate.
		if (Setting.ControlType != CarSetting.CarControlType.MAX)
		{
			_controls[(int)Setting.ControlType].Update();
		}

		float power = Setting.Attribute.Power * 10.0f * CurInput.Front;
		float brakeForce = Setting.Attribute.Brake * CurInput.Back;

		// GearRatios is indexed by the current gear, so it needs an entry for every gear index
		// GearSpeeds can produce.
		CurAttribute.Acceleration = (power) / Setting.Attribute.Mass * Setting.Attribute.GearRatios[ CurStatus.Gear];//马力/质量
		CurAttribute.Deceleration = (brakeForce) / Setting.Attribute.Mass;

		UpdateAction();
		UpdateWheels();
	}

	public override void Play()
	{
		base.Play();
		AudioMgr.PlayAudioEngine();
	}

	public override void Pause()
	{
		base.Pause();
		AudioMgr.StopAudioEngine();
	}

	public override void Continue()
	{
		base.Continue();
		AudioMgr.PlayAudioEngine();
	}

	/// <summary>
	/// Needs _controls to exist, so it is only valid after OnCreate. AudioMgr is null-checked
	/// because OnCreate calls Reset before OnCreateCompleted creates the audio manager.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		MotorRPM = 0;

		for (int i=0; i<_controls.Length; ++i)
		{
			_controls[i].Reset();
		}

		if(AudioMgr != null)
		{
			AudioMgr.StopAudioEngine();
			AudioMgr.StopAudioSkid();
		}
	}

	/// <summary>
	/// The first ToggleTurnLight argument selects the left light (true) or the right light (false);
	/// the second turns it on or off.
	/// </summary>
	public override void TurnLeftLane()
	{
		base.TurnLeftLane();
		EffectMgr.ToggleTurnLight(true, true);
	}

	public override void TurnRightLane()
	{
		base.TurnRightLane();
		EffectMgr.ToggleTurnLight(false, true);
	}

	public override void StopTurnLane()
	{
		base.StopTurnLane();
		if(EffectMgr != null)
		{
			EffectMgr.ToggleTurnLight(true, false);
			EffectMgr.ToggleTurnLight(false, false);
		}
	}

	public override void OnTurnLaneEnd()
	{
		base.OnTurnLaneEnd();
		EffectMgr.ToggleTurnLight(true, false);
		EffectMgr.ToggleTurnLight(false, false);
	}
	#endregion

	void Update()
	{
		// The brake light is toggled only when the brake state changes, so the effect manager is
		// not called every frame; 0.01 ignores tiny residual brake input.
		bool brake = CurInput.Back > 0.01f;
		if(brake != _braking)
		{
			_braking = brake;
			if(_braking)
			{
				EffectMgr.ToggleBrakeLight(true);
			}
			else
			{
				EffectMgr.ToggleBrakeLight(false);
			}
		}
	}

	#region Load Asset

	#region Resources.Load
	public void OnCreate(Transform obj)
	{
		Assemble(obj);
		ChangeColor(Setting.PaintColor);

		// The array has one slot per control type and is indexed by the enum value that OnIdle
		// uses.
		_controls = new CarControl[(int)CarSetting.CarControlType.MAX];
		_controls[(int)CarSetting.CarControlType.UserRacer] = new CarRacerUserControl(this);
		_controls[(int)CarSetting.CarControlType.UserParkour] = new CarParkourUserControl(this);
		_controls[(int)CarSetting.CarControlType.NPCTraffic] = new CarNPCTrafficControl(this);

        // The collider is searched on the model root first and then in its children.
        ThisCollider = obj.GetComponent<Collider>();
		if(ThisCollider == null)
		{
			ThisCollider = obj.GetComponentInChildren<Collider>();
		}

		Reset();
				
		_request.Progress = 1.0f;
		_request.IsDone = true;

		if (IsPlayer)
		{
			ThisTransform.gameObject.SetLayer(CarManager.PlayerLayer);
		}
		else
		{
			ThisTransform.gameObject.SetLayer(CarManager.CarLayer);
		}

		OnCreateCompleted();
	}

	public void OnCreateCompleted()
	{
		// The effect and audio managers are looked up on ThisTransform and added to this
		// component's GameObject when absent. Init must run on each before it is used.
		EffectMgr = ThisTransform.GetComponent<CarEffectManager>();
		if (EffectMgr == null)
		{
			EffectMgr = gameObject.AddComponent<CarEffectManager>();
		}

		EffectMgr.Init(this);

		// car audio
		AudioMgr = ThisTransform.GetComponent<CarAudioManager>();
		if (AudioMgr == null)
		{
			AudioMgr = gameObject.AddComponent<CarAudioManager>();
		}
		AudioMgr.Init(this);

		// Both can be null: UpdateAction falls back to the default offsets and ToggleInvincible
		// skips the animator.
		_viewSettingMgr = TfCar.GetComponent<ViewSettingManager>();

		_animator = TfCar.GetComponent<Animator>();

		OnAllCompleted();
	}

	public void OnAllCompleted()
	{
		 // Creation always reports OK here; with no callback registered, as in the synchronous
		 // Init path, nothing is reported.
		 if (_carCallback != null)
		 {
			 _result.ResponseCode = ResponseStatus.OK;
			     _carCallback(_result);
		 }
	}

	public void Create()
	{
		if (string.IsNullOrEmpty(Setting.AssetName))
		{
			Debug.LogError("Create character AssetName is null");
		}
			GameObject go;
			// The child name is the last segment of the resource path, so "Cars/car_a" is looked
			// up as "car_a". An existing child of that name is reused instead of loading the asset
			// again.
			int lastSlash = Setting.AssetName.LastIndexOf('/');
			string name = lastSlash == -1 ? Setting.AssetName : Setting.AssetName.Substring(lastSlash + 1);

			TfCar = ThisTransform.Find(name);
			if (TfCar != null)
			{
				TfCar.parent = ThisTransform;
				TfCar.localPosition = Vector3.zero;
				TfCar.localRotation = Quaternion.identity;
			}
			else
			{
				go = Instantiate(Resources.Load(Setting.AssetName)) as GameObject;
				// Removing "(Clone)" keeps the instance name equal to the path segment, so a later
				// Create finds and reuses it.
				go.name = go.name.Replace("(Clone)", string.Empty);
				TfCar = go.transform;
				TfCar.parent = ThisTransform;
				TfCar.localPosition = Vector3.zero;
				TfCar.localRotation = Quaternion.identity;
			}

		OnCreate(TfCar);
	}

	void Assemble(Transform car)
	{
		TfCar = car;
		// The model must contain a "col" child with a Collider; its world bounds become the
		// object's bounds.
		ObjBounds = TfCar.Find("col").GetComponent<Collider>().bounds;
		//TfBody
		TfBody = TfCar.Find("body");
		// A missing body, chassis or wheel pivot logs an error and stops assembly, leaving the
		// later fields such as D_Wheels unset; a missing center_of_mass only logs an error.
		if (TfBody == null)
		{
			Debug.LogError("There is no [body] in Car : " + Setting.AssetName);
			return;
		}

		TfChassis = TfCar.Find("chassis");
		if (TfChassis == null)
		{
			Debug.LogError("There is no [chassis] in Car : " + Setting.AssetName);
			return;
		}
		TfCenterOfMass = TfCar.Find("center_of_mass");
		if(TfCenterOfMass == null)
		{
			Debug.LogError("Can't find center_of_mass !");
		}

		Transform tfWheel_LF = TfChassis.Find("wheel/d_wheel_lf");
		if (tfWheel_LF == null)
		{
			Debug.LogError("There is no [d_wheel_lf] in Car : " + Setting.AssetName);
			return;
		}

		Transform tfWheel_RF = TfChassis.Find("wheel/d_wheel_rf");
		if (tfWheel_RF == null)
		{
			Debug.LogError("There is no [d_wheel_rf] in Car : " + Setting.AssetName);
			return;
		}

		Transform tfWheel_LR = TfChassis.Find("wheel/d_wheel_lr");
		if (tfWheel_LR == null)
		{
			Debug.LogError("There is no [d_wheel_lr] in Car : " + Setting.AssetName);
			return;
		}

		Transform tfWheel_RR = TfChassis.Find("wheel/d_wheel_rr");
		if (tfWheel_RR == null)
		{
			Debug.LogError("There is no [d_wheel_rr] in Car : " + Setting.AssetName);
			return;
		}

		//only for car_b
		Transform tfWheelMesh = TfChassis.Find("wheel/wheel_lf");
		// The wheel mesh is taken from "wheel/wheel_lf" under the chassis, or otherwise from a
		// "wheel_lf" under the left-front pivot's WheelMesh child.
		if (tfWheelMesh == null)
		{
			Transform tfWheel = tfWheel_LF.Find("WheelMesh");
			if (tfWheel != null && tfWheel.Find("wheel_lf"))
			{
				tfWheelMesh = tfWheel.Find("wheel_lf");
			}
			else
			{
				Debug.LogError("There is no [wheel_lf] in Car : " + Setting.AssetName);
				return;
			}
		}

		// The diameter is the tallest bounds among the mesh's own renderer and any child
		// renderers.
		MeshRenderer mesh = tfWheelMesh.GetComponent<MeshRenderer>();
		if (mesh != null)
		{
			WheelDiameter = mesh.bounds.size.y;
		}
		MeshRenderer[] meshes = tfWheelMesh.GetComponentsInChildren<MeshRenderer>();
		for (var i = 0; i < meshes.Length; ++i)
		{
			WheelDiameter = Mathf.Max(WheelDiameter, meshes[i].bounds.size.y);
		}

		D_Wheels = new List<Transform>();

		// Each pivot gets a "WheelMesh" child that UpdateWheels rotates, so the pivot's own
		// transform stays untouched. When missing, it is created by copying the pivot object and
		// resetting its local transform.
		Transform tf = tfWheel_LF.Find("WheelMesh");
		if (tf == null)
		{
			tf = Instantiate(tfWheel_LF.gameObject).transform;
			tf.parent = tfWheel_LF;
			tf.name = "WheelMesh";
			tf.localPosition = Vector3.zero;
			tf.localRotation = Quaternion.identity;
			tf.localScale = Vector3.one;
		}
		Transform wheel = tf.Find(tfWheelMesh.name);
		if (wheel == null)
		{
			// The left-front wheel reuses the original mesh by moving it under the spinner; the
			// other three get copies.
			tfWheelMesh.parent = tf;
			tfWheelMesh.localPosition = Vector3.zero;
			tfWheelMesh.localRotation = Quaternion.identity;
			tfWheelMesh.localScale = Vector3.one;
		}
		D_Wheels.Add(tf);

		tf = tfWheel_RF.Find("WheelMesh");
		if (tf == null)
		{
			tf = Instantiate(tfWheel_RF.gameObject).transform;
			tf.parent = tfWheel_RF;
			tf.name = "WheelMesh";
			tf.localPosition = Vector3.zero;
			tf.localRotation = Quaternion.identity;
			tf.localScale = Vector3.one;
		}
		wheel = tf.Find(tfWheelMesh.name);
		if (wheel == null)
		{
			GameObject o = Instantiate(tfWheelMesh.gameObject);
			o.name = o.name.Replace("(Clone)", string.Empty);
			o.transform.parent = tf;
			o.transform.localPosition = Vector3.zero;
			// Right-side copies are yawed 180° so they are mirrored relative to the left-side
			// mesh.
			o.transform.localRotation = Quaternion.Euler(0, 180, 0);
			o.transform.localScale = Vector3.one;
		}
		D_Wheels.Add(tf);

		tf = tfWheel_LR.Find("WheelMesh");
		if (tf == null)
		{
			tf = Instantiate(tfWheel_LR.gameObject).transform;
			tf.parent = tfWheel_LR;
			tf.name = "WheelMesh";
			tf.localPosition = Vector3.zero;
			tf.localRotation = Quaternion.identity;
			tf.localScale = Vector3.one;
		}
		wheel = tf.Find(tfWheelMesh.name);
		if (wheel == null)
		{
			GameObject o = Instantiate(tfWheelMesh.gameObject);
			o.name = o.name.Replace("(Clone)", string.Empty);
			o.transform.parent = tf;
			o.transform.localPosition = Vector3.zero;
			o.transform.localRotation = Quaternion.identity;
			o.transform.localScale = Vector3.one;
		}
		D_Wheels.Add(tf);

		tf = tfWheel_RR.Find("WheelMesh");
		if (tf == null)
		{
			tf = Instantiate(tfWheel_RR.gameObject).transform;
			tf.parent = tfWheel_RR;
			tf.name = "WheelMesh";
			tf.localPosition = Vector3.zero;
			tf.localRotation = Quaternion.identity;
			tf.localScale = Vector3.one;
		}
		wheel = tf.Find(tfWheelMesh.name);
		if (wheel == null)
		{
			GameObject o = Instantiate(tfWheelMesh.gameObject);
			o.name = o.name.Replace("(Clone)", string.Empty);
			o.transform.parent = tf;
			o.transform.localPosition = Vector3.zero;
			o.transform.localRotation = Quaternion.Euler(0, 180, 0);
			o.transform.localScale = Vector3.one;
		}
		D_Wheels.Add(tf);

		// For each enabled mirror, a camera prefab is placed at the mirror's dummy point and its
		// target texture is shown on the mirror's material. If the mirror, the dummy or the prefab
		// is missing, only an error is logged.
		if (Setting.UseMirrorLeft || Setting.UseMirrorMiddle || Setting.UseMirrorRight)
		{
			//mirror left
			if (Setting.UseMirrorLeft)
			{
				Transform mirrorLeft = TfBody.Find("door/door_lf/mirror_left");
				Transform cameraLeft = TfBody.Find("door/door_lf/d_camera_left");
				UnityEngine.Object mirrorCameraLeftAsset = Resources.Load("Camera/MirrorLeftCamera");
				if (mirrorLeft != null && cameraLeft != null && mirrorCameraLeftAsset != null)
				{
					GameObject goMirrorCameraLeft = Instantiate(mirrorCameraLeftAsset) as GameObject;
					goMirrorCameraLeft.transform.parent = cameraLeft;
					goMirrorCameraLeft.transform.localPosition = Vector3.zero;
					goMirrorCameraLeft.transform.localRotation = Quaternion.identity;
					goMirrorCameraLeft.transform.localScale = Vector3.one;

					RenderTexture renderTexture = goMirrorCameraLeft.GetComponent<Camera>().targetTexture;
					mirrorLeft.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", renderTexture);
				}
				else
				{
					Debug.LogError("No mirror_left or d_camera_left or MirrorLeftCamera");
				}
			}

			//mirror right
			if (Setting.UseMirrorRight)
			{
				Transform mirrorRight = TfBody.Find("door/door_rf/mirror_right");
				Transform cameraRight = TfBody.Find("door/door_rf/d_camera_right");
				UnityEngine.Object mirrorCameraRightAsset = Resources.Load("Camera/MirrorRightCamera");
				if (mirrorRight != null && cameraRight != null && mirrorCameraRightAsset != null)
				{
					GameObject goMirrorCameraRight = Instantiate(mirrorCameraRightAsset) as GameObject;
					goMirrorCameraRight.transform.parent = cameraRight;
					goMirrorCameraRight.transform.localPosition = Vector3.zero;
					goMirrorCameraRight.transform.localRotation = Quaternion.identity;
					goMirrorCameraRight.transform.localScale = Vector3.one;

					RenderTexture renderTexture = goMirrorCameraRight.GetComponent<Camera>().targetTexture;
					mirrorRight.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", renderTexture);
				}
				else
				{
					Debug.LogError("No mirror_right / d_camera_right");
				}
			}

			//mirror middle
			if (Setting.UseMirrorMiddle)
			{
				Transform mirrorMiddle = TfBody.Find("mirror_middle");
				Transform cameraMiddle = TfBody.Find("d_camera_middle");
				UnityEngine.Object mirrorCameraMiddleAsset = Resources.Load("Camera/MirrorMiddleCamera");
				if (mirrorMiddle != null && cameraMiddle != null && mirrorCameraMiddleAsset != null)
				{
					GameObject goMirrorCameraMiddle = Instantiate(mirrorCameraMiddleAsset) as GameObject;
					goMirrorCameraMiddle.transform.parent = cameraMiddle;
					goMirrorCameraMiddle.transform.localPosition = Vector3.zero;
					goMirrorCameraMiddle.transform.localRotation = Quaternion.identity;
					goMirrorCameraMiddle.transform.localScale = Vector3.one;

					RenderTexture renderTexture = goMirrorCameraMiddle.GetComponent<Camera>().targetTexture;
					mirrorMiddle.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", renderTexture);
				}
				else
				{
					Debug.LogError("No mirror_middle / d_camera_middle");
				}
			}
		}
	}
	#endregion
	#endregion

	private void UpdateAction()
	{
		// Each offset comes from the active view setting when a ViewSettingManager exists,
		// otherwise from the field defaults.
		float bVOffset = _viewSettingMgr != null ? _viewSettingMgr.Settings[_viewSettingMgr.CurrentIndex].BodyVerticalOffset : BodyVerticalOffset;
		float bHOffset = _viewSettingMgr != null ? _viewSettingMgr.Settings[_viewSettingMgr.CurrentIndex].BodyHorizontalOffset : BodyHorizontalOffset;
		float cHOffset = _viewSettingMgr != null ? _viewSettingMgr.Settings[_viewSettingMgr.CurrentIndex].ChassisHorizontalOffset : ChassisHorizontalOffset;
		//只有在车道边线的时候不会有晃动
		if (Mathf.Abs(CurStatus.RoadwayHorizontal - _horizontalLeft) < 0.1f || Mathf.Abs(CurStatus.RoadwayHorizontal - _horizontalRight) < 0.1f)
		{
			//前后摆动
			_desiredBodyXDeg = -CurStatus.DeltaSpeed * bVOffset;
			float xLerp = TfBody.localEulerAngles.x;
			float bXAngle = Mathf.LerpAngle(xLerp, _desiredBodyXDeg, Delay);
			_desiredBodyZDeg = 0;
			float zLerp = TfBody.localEulerAngles.z;
			float bZAngle = Mathf.LerpAngle(zLerp, _desiredBodyZDeg, Delay);

			_desiredChassisYDeg = 0;
			float yLerp = TfChassis.localEulerAngles.y;
			float bYAngle = Mathf.LerpAngle(yLerp, _desiredChassisYDeg, Delay);

			TfBody.localRotation = Quaternion.Euler(bXAngle, bYAngle, bZAngle);
			TfChassis.localRotation = Quaternion.Euler(TfChassis.localRotation.eulerAngles.x, bYAngle, TfChassis.localRotation.eulerAngles.z);
		}
		else
		{
			_desiredBodyXDeg = -CurStatus.DeltaSpeed * bVOffset;
			float xLerp = TfBody.localEulerAngles.x;
			float bXAngle = Mathf.LerpAngle(xLerp, _desiredBodyXDeg, Delay);
			// Roll and yaw scale with steering and inversely with handling. Steer 1, Handling 1.5
			// and offset 10 target 0.45/1.5×10 = 3° of roll; the chassis offset 5 gives 1.5° of
			// yaw.
			_desiredBodyZDeg = CurInput.Steer * 0.45f / this.Setting.Attribute.Handling * bHOffset;
			float zLerp = TfBody.localEulerAngles.z;
			float bZAngle = Mathf.LerpAngle(zLerp, _desiredBodyZDeg, Delay);

			_desiredChassisYDeg = CurInput.Steer * 0.45f / this.Setting.Attribute.Handling * cHOffset;
			float yLerp = TfChassis.localEulerAngles.y;
			float bYAngle = Mathf.LerpAngle(yLerp, _desiredChassisYDeg, Delay);

			// The body receives the chassis's eased yaw as well as its own pitch and roll; the
			// chassis keeps its x and z and only changes yaw.
			TfBody.localRotation = Quaternion.Euler(bXAngle, bYAngle, bZAngle);
			TfChassis.localRotation = Quaternion.Euler(TfChassis.localRotation.eulerAngles.x, bYAngle, TfChassis.localRotation.eulerAngles.z);
		}
	}

    private void UpdateWheels()
	{
		//前轮转向，角度-5~5
		//根据速度旋转时的角度

        _wheelRotateAroundX += CurStatus.Speed * Time.deltaTime / (Mathf.PI * WheelDiameter) * 360;
		_wheelRotateAroundX = _wheelRotateAroundX % 360;

		// Maps steer from −1..1 onto −5°..5°; steer 0.5 gives t = 0.75, which is 2.5°.
		_wheelRotateAroundY = Mathf.Lerp(-_angleMax, _angleMax, CurInput.Steer * 0.5f + 0.5f);

		//只有在车道边线的时候不会有晃动
		if(Mathf.Abs(CurStatus.RoadwayHorizontal - InfiniteRoadway.LaneHorizontals[0]) < 0.1f || Mathf.Abs(CurStatus.RoadwayHorizontal - InfiniteRoadway.LaneHorizontals[InfiniteRoadway.LaneHorizontals.Length - 1]) < 0.1f)
		{
			for (var i = 0; i < D_Wheels.Count; ++i)
			{
				D_Wheels[i].transform.localRotation = Quaternion.Euler(new Vector3(_wheelRotateAroundX, 0f, 0f));
			}
		}
		else
		{
			for (var i = 0; i < D_Wheels.Count; ++i)
			{
				// Only indices 0 and 1, the front wheels, take the steer angle; the rears only
				// spin. At the outermost lane positions no wheel is steered.
				if (i <= 1)
				{
					D_Wheels[i].transform.localRotation = Quaternion.Euler(new Vector3(_wheelRotateAroundX, _wheelRotateAroundY, 0f));
				}
				else
				{
					D_Wheels[i].transform.localRotation = Quaternion.Euler(new Vector3(_wheelRotateAroundX, 0f, 0f));
				}
			}
		}
	}
}
