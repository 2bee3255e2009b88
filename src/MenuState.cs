/*
 * Runs the garage menu as a state. Enter fetches the data models and queues scene loading on its
 * own TaskManager, ending the queue with a callback that finishes loading. It then builds one
 * CarArchiveObject per configured car and finds the current car's index. While loading, OnIdle
 * pumps the tasks and publishes their progress through ProgressData. SwitchCarModel shows an
 * already spawned car or queues a CreateCarTask, whose completion handler parents the car and
 * records its UID. Exit hides the garage, shows the area scene, stops the music and turns off
 * automatic graphics quality.
 */
using Base;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MenuState : Base.State
{
    /// <summary>
    /// Fixed key under which App registers this state and by which ChangeState and GetState find
    /// it.
    /// </summary>
    public static int ID = 652271059;

    private class CMenuCamera {
        public Transform Tf;
        public DepthOfField CpDepthOfField;
        public ColorCorrectionCurves CpColorCorrectionCurves;
        public ScreenSpaceAmbientOcclusion CpScreenSpaceAmbientOcclusion;
        public Antialiasing CpAntialiasing;
        public BloomOptimized CpBloom;
    }

    /// <summary>
    /// Filled in MenuState_OnSceneCreated. Each effect may be null if the camera lacks it, so
    /// OnRefreshGraphic checks each one.
    /// </summary>
    private CMenuCamera MenuCamera = new CMenuCamera();

    public string MenuSceneName = "Garage";
    public MenuState.Status CurrentStatus;
    public GameObject ObjSceneGarage;
    public GameObject ObjSceneArea;
    public SceneOrbit CpSceneOrbit;

    /// <summary>
    /// One entry per configured car, in CarCfg order. Entries survive re-entry, so the UID of a car
    /// already spawned in the garage is kept.
    /// </summary>
    public List<CarArchiveObject> CarArchiveObjList = new List<CarArchiveObject>();

    public int CarIndex;
    public Car CpCar;
    public Transform TfDpCar;

    /// <summary>
    /// True from Enter until the completion callback runs; while set, OnIdle publishes progress.
    /// </summary>
    private bool _loading;
    private TaskManager _taskMgr;
    private ProgressData progressData;
    private PlayerData playerData;
    private LocalData localData;
    /// <summary>
    /// The registered MenuState fetched from App; the callbacks read TfDpCar, CarIndex and _loading
    /// through it.
    /// </summary>
    private MenuState menuState;

    public MenuState() : base(ID)
    {
    }

    public override void Enter()
    {
        progressData = (ProgressData)Base.Framework.Model.GetData(ProgressData.ID);
        playerData = (PlayerData)Base.Framework.Model.GetData(PlayerData.ID);
        localData = (LocalData)Base.Framework.Model.GetData(LocalData.ID);

        menuState = (MenuState)Game.App.GetState(MenuState.ID);

        _loading = true;
        // A new TaskManager is made on each Enter, so tasks left in the previous one are not
        // carried over.
        _taskMgr = new TaskManager();


        // Tasks are added in this order: the Clearup scene, the garage scene when needed, then the
        // callback that finishes loading.
        CreateSceneTask clearupSceneTask = new CreateSceneTask();
        clearupSceneTask.SceneName = "Clearup";
        _taskMgr.AddTask(clearupSceneTask);

        // If the garage object is already in the hierarchy, it is shown and set up at once instead
        // of being loaded again.
        CheckObj(true);

        if (ObjSceneGarage != null)
        {
            MenuState_OnSceneCreated(MenuSceneName);
        }
        else {
            CreateSceneTask createSceneTask = new CreateSceneTask();
            createSceneTask.SceneCreatedEvent = MenuState_OnSceneCreated;
            createSceneTask.SceneName = MenuSceneName;
            _taskMgr.AddTask(createSceneTask);
        }

        CarArchive archive = null;
        // The current car's archive, used below to find CarIndex. If it stays null, CarIndex keeps
        // its earlier value.
        playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out archive);

        CallbackTask allCompletedTask = new CallbackTask((ar) =>
        {
            var menu = (MenuState)ar.AsyncState;
            menu.MenuState_OnAllCompleted();
        }, this);
        _taskMgr.AddTask(allCompletedTask);

        _taskMgr.Start();

        //显示车辆相关信息
        List<int> carIDs = CarCfg.GetAssetIDs();
        for (int i = 0; i < carIDs.Count; i++)
        {
            int id = carIDs[i];
            IDictionary<int, object> cfg = CarCfg.GetCfg(id);
            // Existing entries are reused and updated, and a new one is appended only when i
            // equals the list's count. Example: on the first Enter the list is empty, so i = 0
            // creates and adds an entry, i = 1 adds the next, and so on.
            CarArchiveObject obj = i < CarArchiveObjList.Count ? CarArchiveObjList[i] : new CarArchiveObject();
            CarArchive carArchive = null;
            playerData.GetCarArchive(id, out carArchive);
            if (carArchive != null)
            {
                obj.AssetID = carArchive.AssetID;
                obj.PaintColorIndex = carArchive.PaintColorIndex;
                obj.PowerIndex = carArchive.PowerIndex;
                obj.TopSpeedIndex = carArchive.TopSpeedIndex;
                obj.BrakeIndex = carArchive.BrakeIndex;
            }
            else
            {
                // Cars with no archive get only their AssetID; their other fields keep their
                // earlier or default values.
                obj.AssetID = id;
            }
            // This prefixed name is what MenuState_OnCarCreated compares with
            // car.Setting.AssetName.
            obj.AssetName = "Car/" + cfg[(int)CarCfg.Key.AssetName];
            if (i == CarArchiveObjList.Count)
            {
                CarArchiveObjList.Add(obj);
            }

            if (archive != null && obj.AssetID == archive.AssetID)
                CarIndex = i;
        }

    }

    public override void Exit()
    {
        // Auto quality is stopped here and, within this state, turned back on only when a menu
        // load completes.
        App.StartAutoGraphicsQuality = false;
        CheckObj(false);
        Game.App.GobalAudioList.Stop(0);
    }

    public override void OnIdle()
    {
        // Progress is read after the update and sent only when it changes, so listeners are not
        // notified every frame.
        _taskMgr.Update();

        if (_loading)
        {
            var progress = _taskMgr.GetCurTaskProgress();
            if (progressData.ProgressValue != progress)
            {
                progressData.ProgressValue = progress;
                progressData.Notify();
            }
        }
    }

    public override void OnRefreshAudio()
    {
        // Applies the stored music mute and volume settings to the global audio list.
        Game.App.GobalAudioList.ToggleAllMute(localData.Archive.AudioMusicMute);
        Game.App.GobalAudioList.SetAllVolume(localData.Archive.AudioMusicVolume);
    }

    /// <summary>
    /// Low turns all three effects off, Medium turns off only depth of field, and High turns all
    /// on; other values change nothing.
    /// </summary>
    public override void OnRefreshGraphic()
    {
        if (localData.Archive.GraphicsQuality == (int)LocalData.GraphicsQuality.Low)
        {
            if (MenuCamera.CpDepthOfField != null)
                MenuCamera.CpDepthOfField.enabled = false;
            if (MenuCamera.CpColorCorrectionCurves != null)
                MenuCamera.CpColorCorrectionCurves.enabled = false;
            if (MenuCamera.CpScreenSpaceAmbientOcclusion != null)
                MenuCamera.CpScreenSpaceAmbientOcclusion.enabled = false;
        }
        else if (localData.Archive.GraphicsQuality == (int)LocalData.GraphicsQuality.Medium)
        {
            if (MenuCamera.CpDepthOfField != null)
                MenuCamera.CpDepthOfField.enabled = false;
            if (MenuCamera.CpColorCorrectionCurves != null)
                MenuCamera.CpColorCorrectionCurves.enabled = true;
            if (MenuCamera.CpScreenSpaceAmbientOcclusion != null)
                MenuCamera.CpScreenSpaceAmbientOcclusion.enabled = true;
        }
        else if (localData.Archive.GraphicsQuality == (int)LocalData.GraphicsQuality.High)
        {
            if (MenuCamera.CpDepthOfField != null)
                MenuCamera.CpDepthOfField.enabled = true;
            if (MenuCamera.CpColorCorrectionCurves != null)
                MenuCamera.CpColorCorrectionCurves.enabled = true;
            if (MenuCamera.CpScreenSpaceAmbientOcclusion != null)
                MenuCamera.CpScreenSpaceAmbientOcclusion.enabled = true;
        }
    }

    #region SwitchCarModel

    private Action _SwitchCarModel_carCallback;

    public void SwitchCarModel(CarArchive carArchive, System.Action callback)
    {
        // The callback is kept in a field because a car built by a queued task reports back later
        // through MenuState_OnCarCreated. A null archive invokes the callback at once and changes
        // nothing.
        _SwitchCarModel_carCallback = callback;

        if (carArchive == null)
        {
            if (_SwitchCarModel_carCallback != null)
                _SwitchCarModel_carCallback();
            return;
        }

        // If the asset ID is not in the list, CarIndex keeps its old value and that car is shown.
        for (int i = 0; i < CarArchiveObjList.Count; i++)
        {
            if (CarArchiveObjList[i].AssetID == carArchive.AssetID)
            {
                CarIndex = i;
                break;
            }
        }

        // Every car under the garage pivot is hidden first, so only the selected one ends up
        // active.
        for (int i = 0; i < TfDpCar.childCount; i++)
        {
            TfDpCar.GetChild(i).gameObject.SetActive(false);
        }

        // A UID of 0 means this car has not been spawned yet. Spawned cars are looked up as Car_
        // plus their UID.
        int uid = CarArchiveObjList[CarIndex].UID;
        Transform root = null;
        if (uid != 0)
        {
            root = TfDpCar.Find("Car_" + uid);
        }

        if (uid != 0 && root != null)
        {
            root.gameObject.SetActive(true);
            CpCar = root.GetComponent<Car>();
            if (_SwitchCarModel_carCallback != null)
                _SwitchCarModel_carCallback();
        }
        else
        {
            // No spawned car: a creation task is queued on the menu's TaskManager, which OnIdle
            // pumps. The NPC setting for the asset is turned into a player-controlled one.
            CreateCarTask createCarTask = new CreateCarTask();
            createCarTask.CarCreatedEvent = MenuState_OnCarCreated;

            IDictionary<int, object> cfg = CarCfg.GetCfg(carArchive.AssetID);
            createCarTask.Setting = CarCfg.GetNPCCarSetting((string)cfg[(int)CarCfg.Key.AssetName]);
            createCarTask.Setting.IsPlayer = true;
            createCarTask.Setting.ControlType = CarSetting.CarControlType.UserRacer;

            _taskMgr.AddTask(createCarTask);
        }
    }

    #endregion

    #region Scene

    private void CheckObj(bool showGarage)
    {
        // Strips any folder prefix up to the first slash to get the root object's name. Example:
        // Menu/Garage gives Garage, while Garage stays as it is.
        int index = MenuSceneName.IndexOf("/");
        string targetsceneAssetName = MenuSceneName;
        if (index != -1)
            targetsceneAssetName = MenuSceneName.Substring(index + 1);

        // References are cached once found because GameObject.Find skips inactive objects, and one
        // of the two is deactivated below.
        if (ObjSceneGarage == null)
        {
            ObjSceneGarage = GameObject.Find(targetsceneAssetName);
        }
        if (ObjSceneArea == null)
        {
            ObjSceneArea = GameObject.Find("Downtown_1");
        }

        // The garage and the area object are set to opposite active states.
        if (ObjSceneGarage != null)
            ObjSceneGarage.SetActive(showGarage);
        if (ObjSceneArea != null)
            ObjSceneArea.SetActive(!showGarage);
    }

    private void MenuState_OnSceneCreated(string sceneAssetName)
    {
        int index = sceneAssetName.IndexOf("/");
        string targetsceneAssetName = sceneAssetName;
        if (index != -1)
            targetsceneAssetName = sceneAssetName.Substring(index + 1);


        // These are fixed paths under the scene root. If one is missing, Find returns null and the
        // .transform or GetComponent call throws.
        TfDpCar = GameObject.Find(targetsceneAssetName + "/Pivot/RotX/RotY/Scene/DP_Car").transform;
        CpSceneOrbit = GameObject.Find(targetsceneAssetName).GetComponent<SceneOrbit>();

        MenuCamera.Tf = GameObject.Find(targetsceneAssetName + "/MenuCamera").transform;

        // The effects are cached for OnRefreshGraphic.
        MenuCamera.CpAntialiasing = MenuCamera.Tf.GetComponent<Antialiasing>();
        MenuCamera.CpColorCorrectionCurves = MenuCamera.Tf.GetComponent<ColorCorrectionCurves>();
        MenuCamera.CpScreenSpaceAmbientOcclusion = MenuCamera.Tf.GetComponent<ScreenSpaceAmbientOcclusion>();
        MenuCamera.CpDepthOfField = MenuCamera.Tf.GetComponent<DepthOfField>();
        MenuCamera.CpBloom = MenuCamera.Tf.GetComponent<BloomOptimized>();

        // The garage exists now, so it is shown and the area hidden.
        CheckObj(true);
    }

    private void MenuState_OnCarCreated(int uid)
    {
        // The new car is put under the garage pivot with its local transform reset, so it sits
        // exactly at the pivot.
        Car car = CarManager.Instance.GetCar(uid);
        car.ThisTransform.parent = menuState.TfDpCar;
        car.ThisTransform.localPosition = Vector3.zero;
        car.ThisTransform.localRotation = Quaternion.identity;
        car.ThisTransform.localScale = Vector3.one;

        // The created car is shown only if it is the selected car's configured asset; a car that
        // finishes after the player has switched to another one stays hidden.
        int playerID = CarArchiveObjList[menuState.CarIndex].AssetID;
        IDictionary<int, object> cfg = CarCfg.GetCfg(playerID);

        // Records the UID on the first entry with a matching asset name, so SwitchCarModel can
        // reuse this car later.
        for (int i = 0; i < CarArchiveObjList.Count; i++)
        {
            if (CarArchiveObjList[i].AssetName == car.Setting.AssetName)
            {
                CarArchiveObjList[i].UID = uid;
                break;
            }
        }

        if ("Car/" + cfg[(int)CarCfg.Key.AssetName] != car.Setting.AssetName)
        {
            car.ThisTransform.gameObject.SetActive(false);
        }
        else
        {
            CpCar = car;
        }

        int carId = 0;

        // Headlights and brake lights are enabled when the player owns the selected car.
        if (playerData.HasCar(playerID,out carId))
        {
            car.Setting.Effect.IsFxFrontLightPlay = true;
            car.Setting.Effect.IsFxBrakeLightPlay = true;
        }
        // Reports back to the caller of SwitchCarModel.
        if (_SwitchCarModel_carCallback != null)
            _SwitchCarModel_carCallback();
    }

    /// <summary>
    /// Runs when the callback task queued in Enter is reached. It frees unused assets, enables auto
    /// quality, applies effects to the now-cached camera, stops progress reporting, loads the
    /// scene's render settings and starts music track 0.
    /// </summary>
    private void MenuState_OnAllCompleted()
    {
        Resources.UnloadUnusedAssets();
        App.StartAutoGraphicsQuality = true;
        OnRefreshGraphic();

        menuState._loading = false;
        // Looks up MenuSceneName as it is, without the prefix stripping used in CheckObj.
        SceneSetting sceneSetting = GameObject.Find(menuState.MenuSceneName).GetComponent<SceneSetting>();
        sceneSetting.LoadRenderSettings();
        Game.App.GobalAudioList.Play(0);
    }

    #endregion
    public enum Status
    {
        MainMenu,
        Options,
        Garage,
        GameModeTemplate
    }
}
