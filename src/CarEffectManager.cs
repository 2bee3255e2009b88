/*
 * Attaches a car's visual effects and drives them: front, rear, brake and turn-light animators, a
 * scene-wide skidmark object and tyre smoke per wheel. CreateAsset, reached from Init or from
 * Start as a fallback, first looks for each effect already in the hierarchy. For anything it does
 * not find, it queues a load on _taskMgr, which Update pumps, and each loaded prefab is placed by
 * its On...Create handler. A callback queued last runs OnInitCompleted, which finds the light
 * animators and wheel Effects by path and applies the stored light flags. FixedUpdate plays or
 * stops smoke by each wheel's drift flag and lays skidmarks.
 */
using UnityEngine;

using System;

using Base;

// 特效管理器

public class CarEffectManager : MonoBehaviour
{
    /// <summary>
    /// Passed to _initCallback at the end of OnInitCompleted.
    /// </summary>
    private AsyncResult _initResult;
    private Action<AsyncResult> _initCallback;
    private TaskManager _taskMgr = new TaskManager();
    private Car _car;

    private Animator _animFrontLight;
    private Animator _animRearLight;
    private Animator _animBrakeLight;
	private Animator _animTurnLightL;
	private Animator _animTurnLightR;

    /// <summary>
    /// Component of the scene-wide skidmark object. While it is null, FxTyreSkidMarkUpdate does
    /// nothing.
    /// </summary>
    private FxTyreSkidmark _cpFxTyreSkidmark;

    private float _FLWheelSkidmarkIntensity;
    private float _FRWheelSkidmarkIntensity;
    private float _RLWheelSkidmarkIntensity;
    private float _RRWheelSkidmarkIntensity;
    private Vector3 _FLWheelSkidPoint;
    private Vector3 _FLWheelSkidNormal;
    private Vector3 _FRWheelSkidPoint;
    private Vector3 _FRWheelSkidNormal;
    private Vector3 _RLWheelSkidPoint;
    private Vector3 _RLWheelSkidNormal;
    private Vector3 _RRWheelSkidPoint;
    private Vector3 _RRWheelSkidNormal;
    /// <summary>
    /// Each AddSkidMark result is fed back into the next call; the value returns to -1 whenever the
    /// skid condition stops holding.
    /// </summary>
    private int _lastFLWheelSkidmarkIndex = -1;
    private int _lastFRWheelSkidmarkIndex = -1;
    private int _lastRLWheelSkidmarkIndex = -1;
    private int _lastRRWheelSkidmarkIndex = -1;

    private Effect _fxTyreSmoke_LF;
    private Effect _fxTyreSmoke_RF;
    private Effect _fxTyreSmoke_LR;
    private Effect _fxTyreSmoke_RR;

    /// <summary>
    /// Set by ToggleWheelDrift and read in every FixedUpdate by FxTyreSmokeUpdate.
    /// </summary>
    private bool _isFLWheelDrift;
    private bool _isFRWheelDrift;
    private bool _isRLWheelDrift;
    private bool _isRRWheelDrift;

	public void Init(Car car)
	{
		_car = car;

		CreateAsset();
	}

    public void ToggleFrontLight(bool on)
    {
		// The flag is written into the car's settings, so OnInitCompleted can apply it once the
		// animator is found.
		_car.Setting.Effect.IsFxFrontLightPlay = on;
		if (_animFrontLight != null) 
		{
			_animFrontLight.SetBool("Show", on);
		}
    }
    public void ToggleRearLight(bool on)
    {
		_car.Setting.Effect.IsFxRearLightPlay = on;
		if (_animRearLight != null) 
		{
			_animRearLight.SetBool("Show", on);
		}
    }
    public void ToggleBrakeLight(bool on)
    {
		_car.Setting.Effect.IsFxBrakeLightPlay = on;
		if (_animBrakeLight != null) 
		{
			_animBrakeLight.SetBool("Show", on);
		}
    }
	public void ToggleTurnLight(bool left, bool on)
	{
		// left chooses both the settings flag and the animator; the right side takes the else
		// branch.
		if (left) 
		{
			_car.Setting.Effect.IsTurnLightLeftPlay = on;
			if (_animTurnLightL != null) {
				_animTurnLightL.SetBool("Show", on);
			}
		} 
		else 
		{
			_car.Setting.Effect.IsTurnLightRightPlay = on;
			if (_animTurnLightR != null) {
				_animTurnLightR.SetBool("Show", on);
			}
		}
	}

    //--------------------------------------------------------------------------------------------
    // 生命周期

    void Start()
    {
		// Same fallback as the audio manager: use the Car on this GameObject only when Init did
		// not set one.
		if (_car == null) {
			_car = transform.GetComponent<Car>();

			CreateAsset();
		}
    }

    void Update()
    {
        _taskMgr.Update();
    }

    void FixedUpdate()
    {
        // Effects update on the physics step, while asset loading advances in Update.
        FxTyreSmokeUpdate();
        FxTyreSkidMarkUpdate();
    }

	private void CreateAsset()
	{
		_taskMgr.Start();

		// Each light is requested only when it is configured and its animator is not yet known, so
		// running this again after OnInitCompleted skips found lights.
		if (!string.IsNullOrEmpty(_car.Setting.Effect.FxFrontLightAssetName) && _animFrontLight == null) {
			CreateFxLight("light/light_front/list", _car.Setting.Effect.FxFrontLightAssetName);
		}
		if (!string.IsNullOrEmpty(_car.Setting.Effect.FxRearLightAssetName) && _animRearLight == null) {
			CreateFxLight("light/light_rear/list", _car.Setting.Effect.FxRearLightAssetName);
		}
		if (!string.IsNullOrEmpty(_car.Setting.Effect.FxBrakeLightAssetName) && _animBrakeLight == null) {
			CreateFxLight("light/light_brake/list", _car.Setting.Effect.FxBrakeLightAssetName);
		}
		// One turn-light asset serves both sides under separate roots.
		if (!string.IsNullOrEmpty(_car.Setting.Effect.FxTurnLightAssetName)) {
			if (_animTurnLightL == null) {
				CreateFxLight("light/light_turn_l/list", _car.Setting.Effect.FxTurnLightAssetName);
			}
			if (_animTurnLightR == null) {
				CreateFxLight("light/light_turn_r/list", _car.Setting.Effect.FxTurnLightAssetName);
			}
		}
		if (!string.IsNullOrEmpty(_car.Setting.Effect.FxTyreSkidmarkAssetName) && _cpFxTyreSkidmark == null) {
			// The empty id only travels through the load task; OnFxTyreSkidmarkCreate ignores it.
			CreateFxTyreSkidmark(string.Empty, _car.Setting.Effect.FxTyreSkidmarkAssetName);
		}
        // The root path given for each wheel decides, by its suffix, which D_Wheels entry
        // OnFxTyreSmokeCreate uses as parent.
        if (!string.IsNullOrEmpty(_car.Setting.Effect.FxTyreSmokeAssetName))
        {
            if (_fxTyreSmoke_LF == null)
            {
                CreateFxTyreSmoke("wheel/d_wheel_lf", _car.Setting.Effect.FxTyreSmokeAssetName);
            }
            if (_fxTyreSmoke_RF == null)
            {
                CreateFxTyreSmoke("wheel/d_wheel_rf", _car.Setting.Effect.FxTyreSmokeAssetName);
            }
            if (_fxTyreSmoke_LR == null)
            {
                CreateFxTyreSmoke("wheel/d_wheel_lr", _car.Setting.Effect.FxTyreSmokeAssetName);
            }
            if (_fxTyreSmoke_RR == null)
            {
                CreateFxTyreSmoke("wheel/d_wheel_rr", _car.Setting.Effect.FxTyreSmokeAssetName);
            }
        }

        // Queued after every load request, so OnInitCompleted is reached through the same task
        // queue.
        CallbackTask task = new CallbackTask((ar) => {
			CarEffectManager cfm = ar.AsyncState as CarEffectManager;
			cfm.OnInitCompleted();
		}, this);
		_taskMgr.AddTask(task);
	}

	public void OnInitCompleted()
	{
		// Animators are taken from the light root itself, such as "light/light_front", not from
		// the "list" slots that hold the loaded prefabs.
		Transform light_front = _car.TfBody.Find("light/light_front");
		if (light_front != null) {
			_animFrontLight = light_front.GetComponent<Animator>();
		}
		// Applies the flag stored by earlier Toggle calls, or the configured default.
		if (_animFrontLight != null) {
			ToggleFrontLight(_car.Setting.Effect.IsFxFrontLightPlay);
		}

		Transform light_rear = _car.TfBody.Find("light/light_rear");
		if (light_rear != null) {
			_animRearLight = light_rear.GetComponent<Animator>();
		}
		if (_animRearLight != null) {
			ToggleRearLight(_car.Setting.Effect.IsFxRearLightPlay);
		}

		Transform light_brake = _car.TfBody.Find("light/light_brake");
		if (light_brake != null) {
			_animBrakeLight = light_brake.GetComponent<Animator>();
		}
		if (_animBrakeLight != null) {
			ToggleBrakeLight(_car.Setting.Effect.IsFxBrakeLightPlay);
		}

		Transform light_turn_l = _car.TfBody.Find("light/light_turn_l");
		if (light_turn_l != null) {
			_animTurnLightL = light_turn_l.GetComponent<Animator>();
		}
		if (_animTurnLightL != null) {
			ToggleTurnLight(true, _car.Setting.Effect.IsTurnLightLeftPlay);
		}

		Transform light_turn_r = _car.TfBody.Find("light/light_turn_r");
		if (light_turn_r != null) {
			_animTurnLightR = light_turn_r.GetComponent<Animator>();
		}
		if (_animTurnLightR != null) {
			ToggleTurnLight(false, _car.Setting.Effect.IsTurnLightRightPlay);
		}

        // 轮胎
        Transform lf = _car.TfChassis.Find("wheel/d_wheel_lf");
        if (lf != null)
        {
            // The Effect that FxTyreSmokeUpdate plays sits on this chassis wheel node. One is
            // added when the node has none.
            _fxTyreSmoke_LF = lf.GetComponent<Effect>();
            if (_fxTyreSmoke_LF == null)
            {
                _fxTyreSmoke_LF = lf.gameObject.AddComponent<Effect>();
            }
        }
        Transform rf = _car.TfChassis.Find("wheel/d_wheel_rf");
        if (rf != null)
        {
            _fxTyreSmoke_RF = rf.GetComponent<Effect>();
            if (_fxTyreSmoke_RF == null)
            {
                _fxTyreSmoke_RF = rf.gameObject.AddComponent<Effect>();
            }
        }
        Transform lr = _car.TfChassis.Find("wheel/d_wheel_lr");
        if (lr != null)
        {
            _fxTyreSmoke_LR = lr.GetComponent<Effect>();
            if (_fxTyreSmoke_LR == null)
            {
                _fxTyreSmoke_LR = lr.gameObject.AddComponent<Effect>();
            }
        }
        Transform rr = _car.TfChassis.Find("wheel/d_wheel_rr");
        if (rr != null)
        {
            _fxTyreSmoke_RR = rr.GetComponent<Effect>();
            if (_fxTyreSmoke_RR == null)
            {
                _fxTyreSmoke_RR = rr.gameObject.AddComponent<Effect>();
            }
        }
        // Seeds the skid points and normals from D_Wheels[0]: its position minus half
        // WheelDiameter along its up axis. A diameter of 0.6 puts the point 0.3 below the centre.
        if (_car.D_Wheels != null && _car.D_Wheels.Count > 0 && _car.D_Wheels[0] != null)
        {
            _FLWheelSkidPoint = _car.D_Wheels[0].position - _car.D_Wheels[0].up * _car.WheelDiameter * 0.5f;
            _FLWheelSkidNormal = _car.D_Wheels[0].up;
            _FRWheelSkidPoint = _car.D_Wheels[0].position - _car.D_Wheels[0].up * _car.WheelDiameter * 0.5f;
            _FRWheelSkidNormal = _car.D_Wheels[0].up;
            _RLWheelSkidPoint = _car.D_Wheels[0].position - _car.D_Wheels[0].up * _car.WheelDiameter * 0.5f;
            _RLWheelSkidNormal = _car.D_Wheels[0].up;
            _RRWheelSkidPoint = _car.D_Wheels[0].position - _car.D_Wheels[0].up * _car.WheelDiameter * 0.5f;
            _RRWheelSkidNormal = _car.D_Wheels[0].up;
        }

        // Passes _initResult to _initCallback when one is set.
        if (_initCallback != null) {
			_initCallback(_initResult);
		}
	}

	private void CreateFxLight(string rootName, string fxAssetName)
	{
        if (string.IsNullOrEmpty(fxAssetName))
        {
            return;
        }

		Transform root = _car.TfBody.Find(rootName);
		if (root == null) {
			Debug.LogError("Can't find " + rootName + " !");
			return;
		}

		// Takes the last path segment, so "fx/light_a" is searched for as "light_a".
		int lastIndex = fxAssetName.LastIndexOf('/');
		string fxName = (lastIndex == -1 ? fxAssetName : fxAssetName.Substring(lastIndex + 1));

		Transform child = null;
		// Looks under each slot of the "list" root for a child named fxName, and stops at the
		// first match.
		for (int j = 0; j < root.childCount; j++) 
		{
			child = root.GetChild(j).Find(fxName);
			if (child != null) {
				break;
			}
		}

		if (child != null) 
		{
			OnFxLightCreate(rootName, child);
			return;
		}

        // rootName is passed as the task id and comes back as lar.Id. "(Clone)" is stripped so a
        // later lookup of fxName finds the instance.
        LoadAssetTask task = new LoadAssetTask("Effect/" + fxAssetName, AssetPriorityLevel.INVALID, AssetType.GameObject, (lar) => {
            CarEffectManager cfm = lar.AsyncState as CarEffectManager;
            if (lar.Obj != null)
            {
                GameObject go = Instantiate(lar.Obj) as GameObject;
                go.name = go.name.Replace("(Clone)", string.Empty);
                cfm.OnFxLightCreate(lar.Id, go.transform);
            }
            else
            {
                Debug.LogError("[Car.Assemble] LoadAsset " + fxAssetName + " failed!");
            };
        }, this, rootName);
        _taskMgr.AddTask(task);
	}

	/// <summary>
	/// Puts tf into the first empty slot under root and a clone into each further empty slot; slots
	/// that already hold something are skipped. A list with three empty slots gets the original
	/// plus two clones. For an effect found already in place, its own slot is occupied, so only the
	/// other empty slots get clones.
	/// </summary>
	public void OnFxLightCreate(string rootName, Transform tf)
	{
		Transform root = _car.TfBody.Find(rootName);

		bool created = false;
		for (int j = 0; j < root.childCount; j++) 
		{
			Transform fxChild = root.GetChild(j);
			if (fxChild.childCount == 0) 
			{
				if (!created) 
				{
					tf.parent = fxChild;
					tf.localPosition = Vector3.zero;
					tf.localRotation = Quaternion.identity;
					tf.localScale = Vector3.one;
					created = true;
				}
				else 
				{
					GameObject go = GameObject.Instantiate(tf.gameObject);
					go.name = go.name.Replace("(Clone)", string.Empty);
					go.transform.parent = fxChild;
					go.transform.localPosition = Vector3.zero;
					go.transform.localRotation = Quaternion.identity;
					go.transform.localScale = Vector3.one;
				}
			}
		}
	}

	/// <summary>
	/// One scene-wide object named "FxTyreSkidmark" is shared. The first car creates it, and later
	/// cars find it by name.
	/// </summary>
	private void CreateFxTyreSkidmark(string id, string fxAssetName)
	{
        if (string.IsNullOrEmpty(fxAssetName))
        {
            return;
        }

		Transform child = null;

		// GameObject.Find returns only active objects, so an inactive skidmark object is not
		// reused and a new one is loaded.
		GameObject tyreSkidMarkSource = GameObject.Find("FxTyreSkidmark");
		if (tyreSkidMarkSource != null)
		{
			child = tyreSkidMarkSource.transform;
		}

		if (child != null)
		{
			OnFxTyreSkidmarkCreate(id, child);
			return;
		}

        LoadAssetTask task = new LoadAssetTask("Effect/" + fxAssetName, AssetPriorityLevel.INVALID, AssetType.GameObject, (lar) => {
            CarEffectManager cfm = lar.AsyncState as CarEffectManager;
            if (lar.Obj != null)
            {
                GameObject go = Instantiate(lar.Obj) as GameObject;
                cfm.OnFxTyreSkidmarkCreate(lar.Id, go.transform);
            }
            else
            {
                Debug.LogError("[Car.Assemble] LoadAsset " + lar.AssetName + " failed!");
            };
        }, this, id);
        _taskMgr.AddTask(task);
	}

	public void OnFxTyreSkidmarkCreate(string id, Transform tf)
	{
        // Strips "(Clone)" so the instance can match the name lookup in CreateFxTyreSkidmark when
        // later cars run it.
        tf.name = tf.name.Replace("(Clone)", string.Empty);
		_cpFxTyreSkidmark = tf.GetComponent<FxTyreSkidmark>();
	}

    public void ToggleWheelDrift(int index, bool on)
    {
        // Index 0 to 3 maps to FL, FR, RL and RR; any other index is ignored.
        switch (index)
        {
            case 0:
                _isFLWheelDrift = on;
                break;
            case 1:
                _isFRWheelDrift = on;
                break;
            case 2:
                _isRLWheelDrift = on;
                break;
            case 3:
                _isRRWheelDrift = on;
                break;
            default:
                break;
        }
    }

    void FxTyreSkidMarkUpdate()
    {
        // 轮胎痕迹
        if (_cpFxTyreSkidmark == null)
        {
            return;
        }

        // Skidmarks need Back of at least 0.01 and speed at least SpeedMin + 0.1. This is the
        // opposite of the test that fades the skid sound out.
        if (_car.CurInput.Back >= 0.01f && _car.CurStatus.Speed >= (_car.CurAttribute.SpeedMin + 0.1f))
        {
			// Inside FixedUpdate, Time.deltaTime equals the fixed step, so with 0.02 the intensity
			// closes 2% of its gap to 1 on each step.
			_FLWheelSkidmarkIntensity = Mathf.Lerp(_FLWheelSkidmarkIntensity, 1, Time.deltaTime);
            // The mark goes where the wheel is now, half a wheel diameter below its centre.
            if (_car.D_Wheels != null && _car.D_Wheels.Count > 0 && _car.D_Wheels[0] != null)
            {
                _FLWheelSkidPoint = _car.D_Wheels[0].position - _car.D_Wheels[0].up * _car.WheelDiameter * 0.5f;
                _FLWheelSkidNormal = _car.D_Wheels[0].up;
            }
			_lastFLWheelSkidmarkIndex = _cpFxTyreSkidmark.AddSkidMark(_FLWheelSkidPoint, _FLWheelSkidNormal, 0, _lastFLWheelSkidmarkIndex);
        }
        else
        {
            // Clearing the index makes the next AddSkidMark call begin without a previous index.
            _lastFLWheelSkidmarkIndex = -1;
        }
    }

    void CreateFxTyreSmoke(string rootName, string fxAssetName)
    {
        if (string.IsNullOrEmpty(fxAssetName))
        {
            return;
        }

        Transform root = _car.TfChassis.Find(rootName);
        if (root == null)
        {
            UnityEngine.Debug.LogError("Can't find " + rootName + " !");
            return;
        }

        int lastIndex = fxAssetName.LastIndexOf('/');
        string fxName = (lastIndex == -1 ? fxAssetName : fxAssetName.Substring(lastIndex + 1));

        // Searches for an existing effect the same way CreateFxLight does: under each child of the
        // wheel root, for the last segment of the asset path.
        Transform child = null;
        for (int j = 0; j < root.childCount; j++)
        {
            child = root.GetChild(j).Find(fxName);
            if (child != null)
            {
                break;
            }
        }

        if (child != null)
        {
            OnFxTyreSmokeCreate(rootName, child);
        }
        else
        {
            LoadAssetTask task = new LoadAssetTask("Effect/" + fxAssetName, AssetPriorityLevel.INVALID, AssetType.GameObject, (lar) =>
            {
                CarEffectManager cfm = lar.AsyncState as CarEffectManager;
                if (lar.Obj != null)
                {
                    GameObject go = Instantiate(lar.Obj) as GameObject;
                    go.name = go.name.Replace("(Clone)", string.Empty);
                    cfm.OnFxTyreSmokeCreate(lar.Id, go.transform);
                }
                else
                {
                    Debug.LogError("[Car.Assemble] LoadAsset " + fxAssetName + " failed!");
                };
            }, this, rootName);
            _taskMgr.AddTask(task);
        }
    }

    /// <summary>
    /// Maps the root path suffix to a wheel: lf to 0, rf to 1, lr to 2 and rr to 3. For example,
    /// "wheel/d_wheel_rr" goes under D_Wheels[3]. The local position and rotation are reset, and
    /// the scale is left unchanged.
    /// </summary>
    public void OnFxTyreSmokeCreate(string rootName, Transform tf)
    {
        Transform root = null;
        if (rootName.EndsWith("lf"))
            root = _car.D_Wheels[0];
        else if (rootName.EndsWith("rf"))
            root = _car.D_Wheels[1];
        else if (rootName.EndsWith("lr"))
            root = _car.D_Wheels[2];
        else if (rootName.EndsWith("rr"))
            root = _car.D_Wheels[3];

        tf.parent = root;
        tf.name = tf.name.Replace("(Clone)", string.Empty);
        tf.localPosition = Vector3.zero;
        tf.localRotation = Quaternion.identity;
    }

    void FxTyreSmokeUpdate()
    {
        // Each physics step calls Play or Stop on every wheel's Effect that exists, according to
        // that wheel's drift flag.
        if (_fxTyreSmoke_LF != null)
        {
            if (_isFLWheelDrift)
            {
                _fxTyreSmoke_LF.Play();
            }
            else
            {
                _fxTyreSmoke_LF.Stop();
            }
        }
        if (_fxTyreSmoke_RF != null)
        {
            if (_isFRWheelDrift)
            {
                _fxTyreSmoke_RF.Play();
            }
            else
            {
                _fxTyreSmoke_RF.Stop();
            }
        }
        if (_fxTyreSmoke_LR != null)
        {
            if (_isRLWheelDrift)
            {
                _fxTyreSmoke_LR.Play();
            }
            else
            {
                _fxTyreSmoke_LR.Stop();
            }
        }
        if (_fxTyreSmoke_RR != null)
        {
            if (_isRRWheelDrift)
            {
                _fxTyreSmoke_RR.Play();
            }
            else
            {
                _fxTyreSmoke_RR.Stop();
            }
        }
    }
}
