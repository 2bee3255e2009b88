/*
 * Loads up to three car sounds (engine, skid and crash) and drives their volume and pitch every
 * frame from the car's state. Init, or Start when Init was not called first, runs CreateAsset.
 * CreateAsset queues one load per configured sound on _taskMgr, then queues a callback task.
 * Update pumps those tasks, and OnAudioCreate sets up each source as it arrives. Play, stop, mute
 * and volume requests may come before any source exists, so they are kept in fields and applied to
 * each new source.
 */
using UnityEngine;

using System;

using Base;

// 音效管理器

public class CarAudioManager : MonoBehaviour
{
    /// <summary>
    /// Passed to _callback when OnInitCompleted runs.
    /// </summary>
    private AsyncResult _result = new AsyncResult();
    private Action<AsyncResult> _callback;
    private TaskManager _taskMgr = new TaskManager();
    private Car _car;

    private AudioSource _audioEngine;
    /// <summary>
    /// Wanted engine state, kept so OnAudioCreate can start a source that arrives after
    /// PlayAudioEngine was called.
    /// </summary>
    bool _isEnginePlaying = false;

    private AudioSource _audioSkid;
	float _audioSkidVolume = 0;
    /// <summary>
    /// Starts true, so the skid source plays as soon as it is set up, at the volume 0 that
    /// OnAudioCreate gives it, and AudioSkidUpdate fades it in from there.
    /// </summary>
    bool _isSkidPlaying = true;

    private AudioSource _audioCrash;

	bool _allMute = false;
	/// <summary>
	/// Multiplier on the configured volumes, used by OnAudioCreate and by both per-frame updates.
	/// </summary>
	float _allVolume = 1f;

	public void Init(Car car)
	{
		_car = car;

		CreateAsset();
	}
    /// <summary>
    /// Mutes the sources that exist and stores the flag for sources created later.
    /// </summary>
    public void ToggleAllMute(bool mute)
    {
		if (_audioEngine != null) {
			_audioEngine.mute = mute;
		}
		if (_audioSkid != null) {
			_audioSkid.mute = mute;
		}
		if (_audioCrash != null) {
			_audioCrash.mute = mute;
		}

        _allMute = mute;
    }
    /// <summary>
    /// Writes the raw value to each existing source. While they run, AudioEngineUpdate and
    /// AudioSkidUpdate replace the engine and skid volumes on the next frame with configured values
    /// scaled by _allVolume.
    /// </summary>
    public void SetAllVolume(float volume)
    {
        if (_audioEngine != null) 
		{
			_audioEngine.volume = volume;
		}
        if (_audioSkid != null)
		{
			_audioSkid.volume = volume;
		}
        if (_audioCrash != null)
		{
			_audioCrash.volume = volume;
		}

        _allVolume = volume;
    }

	public void PlayAudioEngine()
    {
        // The flag is set even without a source, so the engine starts once its source is created.
        _isEnginePlaying = true;
		if (_audioEngine != null && !_audioEngine.isPlaying) {
			_audioEngine.Play();
		}
    }
    public void StopAudioEngine()
    {
        _isEnginePlaying = false;
        if (_audioEngine != null && _audioEngine.isPlaying) {
			_audioEngine.Stop();
		}
    }

    public void PlayAudioSkid()
    {
        _isSkidPlaying = true;
        if (_audioSkid != null && !_audioSkid.isPlaying) {
			_audioSkid.Play();
		}
    }
    public void StopAudioSkid()
    {
        _isSkidPlaying = false;
        if (_audioSkid != null && _audioSkid.isPlaying) {
			_audioSkid.Stop();
		}
    }

    /// <summary>
    /// Keeps no flag, so a crash requested before the source exists is not played later, and a
    /// crash that is still playing is not restarted.
    /// </summary>
    public void PlayAudioCrash()
    {
        if (_audioCrash != null && !_audioCrash.isPlaying) {
			_audioCrash.Play();
		}
    }

    void Start()
    {
		// Falls back to the Car on the same GameObject. When Init already ran, _car is set and the
		// assets are not loaded a second time.
		if (_car == null) {
			_car = transform.GetComponent<Car>();

			CreateAsset();
		}
    }

    void Update()
    {
        // Pumps queued loads first, so a source created this frame is updated in the same frame.
        _taskMgr.Update();

        AudioEngineUpdate();
        AudioSkidUpdate();
    }

	private void CreateAsset()
	{
		_taskMgr.Start();

		if (!string.IsNullOrEmpty(_car.Setting.Audio.Engine)) 
		{
			CreateAudio(_car.TfCar, _car.Setting.Audio.Engine);
		}
		if (!string.IsNullOrEmpty(_car.Setting.Audio.Skid)) 
		{
			CreateAudio(_car.TfCar, _car.Setting.Audio.Skid);
		}
		if (!string.IsNullOrEmpty(_car.Setting.Audio.Crash)) 
		{
			CreateAudio(_car.TfCar, _car.Setting.Audio.Crash);
		}

		CallbackTask callbackTask = new CallbackTask((ar) => {
			CarAudioManager cam = ar.AsyncState as CarAudioManager;
			cam.OnInitCompleted();
		}, this);
		_taskMgr.AddTask(callbackTask);
	}

	public void OnInitCompleted()
    {
		if (_callback != null) {
			_callback(_result);
			_callback = null;
		}
    }

    private void CreateAudio(Transform root, string audioAssetName)
    {
        if (root == null || string.IsNullOrEmpty(audioAssetName))
        {
            Debug.LogError("[CarAudioManager.CreateAudio] Error !");
            return;
        }

        // Reuses the first AudioSource on the root when its GameObject name equals the asset's
        // last path segment. For example, "car/engine_01" gives fxName "engine_01".
        bool isLoaded = false;

        int lastIndex = audioAssetName.LastIndexOf('/');
        string fxName = (lastIndex == -1 ? audioAssetName : audioAssetName.Substring(lastIndex + 1));

        AudioSource source = root.gameObject.GetComponent<AudioSource>();
        isLoaded = source != null && source.name == fxName;

        if (isLoaded)
        {
            OnAudioCreate("Audio/" + audioAssetName, source);
            return;
        }

        // Otherwise loads the clip under "Audio/". On success it adds a new AudioSource to the
        // root and hands it to OnAudioCreate with the loaded asset name, which is matched by
        // suffix. On failure it only logs.
        LoadAudioAssetTask task = new LoadAudioAssetTask(AssetPriorityLevel.INVALID, root, "Audio/" + audioAssetName, (lar) =>
        {
            CarAudioManager audio = lar.AsyncState as CarAudioManager;
            if (lar.Obj != null)
            {
                AudioSource loadedSource = lar.Root.gameObject.AddComponent<AudioSource>();
                loadedSource.clip = lar.Obj as AudioClip;
                audio.OnAudioCreate(lar.AssetName, loadedSource);
            }
            else
            {
                Debug.LogError("[Car.Assemble] LoadAsset " + audioAssetName + " failed!");
            }
        }, this);
        _taskMgr.AddTask(task);
    }

    /// <summary>
    /// The source type is picked by suffix, checked in the order engine, skid, crash; a sound that
    /// is not configured takes no source. If one configured name is a suffix of another, the
    /// earlier branch takes the source.
    /// </summary>
    public void OnAudioCreate(string audioAssetName, AudioSource source)
    {
		if (!string.IsNullOrEmpty(_car.Setting.Audio.Engine) && audioAssetName.EndsWith(_car.Setting.Audio.Engine))
        {
            _audioEngine = source;
            _audioEngine.playOnAwake = false;
			_audioEngine.maxDistance = 10;
            _audioEngine.loop = true;
			_audioEngine.mute = _allMute;
            // Starts at the scaled maximum until AudioEngineUpdate takes over.
            _audioEngine.volume = _car.Setting.Audio.EngineVolumeMax * _allVolume;

			if (_isEnginePlaying) 
			{
				PlayAudioEngine();
			}
        }
		else if (!string.IsNullOrEmpty(_car.Setting.Audio.Skid) && audioAssetName.EndsWith(_car.Setting.Audio.Skid))
        {
            _audioSkid = source;
            _audioSkid.playOnAwake = false;
			_audioSkid.maxDistance = 10;
            _audioSkid.loop = true;
			_audioSkid.mute = _allMute;
            // Starts silent; AudioSkidUpdate raises the volume only while its conditions hold.
            _audioSkid.volume = 0;

			if (_isSkidPlaying) 
			{
                PlayAudioSkid();
			}
        }
		else if (audioAssetName.EndsWith(_car.Setting.Audio.Crash))
        {
            _audioCrash = source;
            _audioCrash.playOnAwake = false;
			_audioCrash.maxDistance = 10;
            _audioCrash.loop = false;
			_audioCrash.mute = _allMute;
			_audioCrash.volume = _car.Setting.Audio.CrashVolumeMax * _allVolume;
        }
    }

    void AudioEngineUpdate()
    {
        if (_audioEngine == null || !_audioEngine.isPlaying) return;

        // While Back is below 0.01, RPM maps through InverseLerp (clamped to 0..1) onto volume and
        // pitch. For example, idle 1000, shift 5000 and RPM 3000 give t = 0.5, so both sit
        // halfway. Otherwise both hold at their minimums.
        if (_car.CurInput.Back < 0.01f)
        {
            float t = Mathf.InverseLerp(_car.Setting.Attribute.MotorIdleRPM, _car.Setting.Attribute.MotorShiftGearRPM, _car.MotorRPM);
            _audioEngine.volume = Mathf.Lerp(_car.Setting.Audio.EngineVolumeMin * _allVolume, _car.Setting.Audio.EngineVolumeMax * _allVolume, t);
            _audioEngine.pitch = Mathf.Lerp(_car.Setting.Audio.EnginePitchMin, _car.Setting.Audio.EnginePitchMax, t);
        }
        else
        {
            _audioEngine.volume = _car.Setting.Audio.EngineVolumeMin * _allVolume;
            _audioEngine.pitch = _car.Setting.Audio.EnginePitchMin;
        }
    }

    void AudioSkidUpdate()
    {
        if(_audioSkid == null) return;

        // Fades out by 10% of the remaining volume each frame (1 becomes 0.9) when Back is under
        // 0.01 or speed is within 0.1 of SpeedMin. Otherwise it rises 1% of the gap toward the
        // scaled maximum each frame.
        if (_car.CurInput.Back < 0.01f || _car.CurStatus.Speed < (_car.CurAttribute.SpeedMin + 0.1f))
        {
			_audioSkid.volume = Mathf.Lerp(_audioSkid.volume, 0, 0.1f);
        }
        else
        {
            _audioSkid.volume = Mathf.Lerp(_audioSkid.volume, _car.Setting.Audio.SkidVolumeMax * _allVolume, 0.01f);
        }
    }
}
