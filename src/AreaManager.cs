/*
 * Streams a chain of road blocks out of loaded scene objects. Config rows name a scene and a
 * block; each scene is loaded once, and its Block_ children are registered by area and parked far
 * away until AddBlock places them end to end under AreaRoot. Init queues scene-creation tasks plus
 * a final callback task on the task manager, which OnIdle ticks; that callback builds the pass
 * point pools, lays the first UsingBlockCountMax blocks and reports success. As the player leaves
 * roadways, OnOutOfRoadway appends the next configured block, drops the oldest one, and loads or
 * unloads scenes to keep a window around the current row. After StartPass, every appended block
 * also goes through AddPassPoint, which places pooled pass points at configured mileages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Base;
using static Base.Core;

public class AreaManager
{
    /// <summary>
    /// Lazily created by Instance; the constructor stays public, so Instance only guarantees one
    /// shared object for callers that go through it.
    /// </summary>
    private static AreaManager _instance = null;

    public AreaManager() { }

    public static AreaManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AreaManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Bounds the initial preload, which scans rows 0 through this value, so the default 4 covers
    /// up to five rows; OnOutOfRoadway also loads the scene this many rows ahead.
    /// </summary>
    public int PreLoadSceneBlockCount = 4;

    /// <summary>
    /// Length of the block chain: AddBlock drops the oldest block once the chain holds this many,
    /// and Init and Restart call AddBlock this many times for rows 0 upward.
    /// </summary>
    public int UsingBlockCountMax = 4;

    /// <summary>
    /// Only roadway exits reported for this uid advance the chain in OnOutOfRoadway.
    /// </summary>
    public int PlayerUID;

    /// <summary>
    /// When false, UpdateSceneSetting never switches realtime light roots on; when true,
    /// OnSceneCreated switches them off at load so only the entered scene has them active.
    /// </summary>
    public bool EnableRealtimeLightRoot;

    /// <summary>
    /// Sum of all block lengths fed through AddPassPoint, starting from minus the StartPass offset.
    /// </summary>
    public float TotalMileage;

    public Transform AreaRoot;

    private TaskManager _taskMgr = new TaskManager();

    private Dictionary<string, AreaData> _areas = new Dictionary<string, AreaData>();

    /// <summary>
    /// Parking position for registered blocks that are not in the chain; OnSceneCreated and
    /// RemoveBlock move blocks here.
    /// </summary>
    private Vector3 _hidePos = new Vector3(1000, 1000, 1000);

    /// <summary>
    /// Names of scenes registered by OnSceneCreated, in the same form as SceneData.Name, scanned by
    /// OnOutOfRoadway to choose scenes to unload.
    /// </summary>
    private List<string> _loadedScenes = new List<string>();

    /// <summary>
    /// Parent of every placed pass point; UnInit and Restart walk its children to hand them back to
    /// their pools.
    /// </summary>
    private Transform _passPointRoot;

    /// <summary>
    /// Pool keys. The pools are created in OnInitCompleted and destroyed in DestoryAll, and UnInit
    /// and Restart map child names back to a key by comparing against its last path segment.
    /// </summary>
    private string PassPoint_Null_DataName = "Effect/FX_PassPoint_Null";

    private string PassPoint_Check_DataName = "Effect/FX_PassPoint_Check";

    private string PassPoint_Terminal_DataName = "Effect/FX_PassPoint_Terminal";

    /// <summary>
    /// Distance covered toward the next pass point, in Roadway.TotalMileage units; StartPass sets
    /// it to minus the offset and AddPassPoint advances it block by block.
    /// </summary>
    private float _currentMileage;

    private bool _isInit;

    private Action<CreateAreaResult> _callback;

    private CreateAreaResult _result;

    /// <summary>
    /// Config rows with "Area/" prepended and empty rows dropped, so row indexes count non-empty
    /// entries only; it is null between UnInit and the next Init.
    /// </summary>
    private List<string> _sceneBlockCfg;

    private int _sceneBlockCfgRowCount;

    /// <summary>
    /// Count of player roadway exits since Init or Restart; OnOutOfRoadway derives both the next
    /// block row and the scene window from it.
    /// </summary>
    private int _curSceneBlockIndex;

    /// <summary>
    /// Area of the last block placed from a config row; AddBlock draws random filler blocks from
    /// this area when a row index runs past a short config.
    /// </summary>
    private string _curAreaName = string.Empty;

    private PassModeTemplate _passMode;

    public bool HasCountdown;

    public bool HasCheckPoint;

    public bool HasTerminalPoint;

    /// <summary>
    /// Number of exits that only advance _curSceneBlockIndex before blocks and scenes start rolling
    /// forward.
    /// </summary>
    private int _initAddBlockIndex = 1;

    /// <summary>
    /// Resolved once when the type is initialised; Unity returns -1 if no layer of that name
    /// exists.
    /// </summary>
    public static int MarkPointLayer = LayerMask.NameToLayer("MarkPoint");

    /// <summary>
    /// The live chain in road order: index 0 is the oldest and is removed first, and new blocks
    /// attach to the last entry.
    /// </summary>
    public List<BlockObject> UsingBlocks = new List<BlockObject>();

    public event Action<BlockObject> BlockChangedEvent;

    public event Action<string, SceneSetting> SceneSettingUpdateEvent;

    /// <summary>
    /// Pass point settings in order; each Mileage counts from the previous point, because
    /// AddPassPoint restarts _currentMileage at every point it places.
    /// </summary>
    private List<PassCfgInfo> _passCfgInfoList = new List<PassCfgInfo>();
    /// <summary>
    /// Index of the next pass setting; it keeps counting past the list end, where the mileage check
    /// uses the last entry and the point type wraps around.
    /// </summary>
    private int _curPassIndex = 0;

    /// <summary>
    /// Chooses which of a block's "Scene/one_way" or "Scene/two_way" children AddBlockImpl shows;
    /// Init sets it true when the twoWay argument is 0.
    /// </summary>
    public bool TwoWay = true;

    /// <summary>
    /// Returns the task manager's request. The chain is built later, once OnIdle has run the queued
    /// scene tasks and the callback task; callback then receives the result, with state as its
    /// AsyncState.
    /// </summary>
    public AsyncRequest Init(Transform root, List<string> sceneBlockCfg, PassModeTemplate passMode,  List<PassCfgInfo> passCfgInfoList, int twoWay, Action<CreateAreaResult> callback, object state)
    {
        // Resets everything first, so a repeated Init starts from empty lookups and returns
        // earlier pass points to their pools.
        UnInit();
        AreaRoot = root;
        _passPointRoot = AreaRoot.Find("DP_PassPoint");
        if (_passPointRoot == null)
        {
            _passPointRoot = Utility.CreateGameObject(AreaRoot, "DP_PassPoint").transform; 
        }
        _sceneBlockCfg = new List<string>();
        // Example: rows "Forest_A/Block_01", "" and "Forest_B/Block_02" become
        // "Area/Forest_A/Block_01" and "Area/Forest_B/Block_02", so the empty row takes no index.
        for(int i = 0; i < sceneBlockCfg.Count; ++i)
        {
            if (!string.IsNullOrEmpty(sceneBlockCfg[i]))
            {
                _sceneBlockCfg.Add("Area/" + sceneBlockCfg[i]);
            }
        }
        _sceneBlockCfgRowCount = _sceneBlockCfg.Count;
        HasCountdown = false;
        HasCheckPoint = false;
        HasTerminalPoint = false;
        _passMode = passMode;
        // Each flag is true for four of the modes; for example, Cd_NCp_Tp sets HasCountdown and
        // HasTerminalPoint but leaves HasCheckPoint false.
        if(_passMode == PassModeTemplate.Cd_Cp_Tp || _passMode == PassModeTemplate.Cd_NCp_Tp || _passMode == PassModeTemplate.Cd_Cp_NTp || _passMode == PassModeTemplate.Cd_NCp_NTp)
        {
            HasCountdown = true;
        }
        if (_passMode == PassModeTemplate.Cd_Cp_Tp || _passMode == PassModeTemplate.Cd_Cp_NTp || _passMode == PassModeTemplate.NCd_Cp_Tp || _passMode == PassModeTemplate.NCd_Cp_NTp)
        {
            HasCheckPoint = true;
        }
        if (_passMode == PassModeTemplate.Cd_Cp_Tp || _passMode == PassModeTemplate.Cd_NCp_Tp || _passMode == PassModeTemplate.NCd_Cp_Tp || _passMode == PassModeTemplate.NCd_NCp_Tp)
        {
            HasTerminalPoint = true;
        }

        _passCfgInfoList = passCfgInfoList;

        // Zero means two-way here; any other value selects one-way.
        TwoWay = twoWay == 0;

        _callback = callback;
        _result = new CreateAreaResult();
        _result.AsyncState = state;
        // Queues one CreateSceneTask per distinct preloaded scene. The callback task is added
        // after these, so it sits behind them in the queue.
        PreLoadScenes();

        CallbackTask cbTask = new CallbackTask(ar =>
        {
            // The manager arrives as the task's async state and is cast back here.
            var mgr = ar.AsyncState as AreaManager;
            mgr.OnInitCompleted();
        }, this);
        _taskMgr.AddTask(cbTask);
        _taskMgr.Start();
        // Once this is set, OnIdle starts ticking the task manager.
        _isInit = true;
        return _taskMgr.Request;
    }

    public void UnInit()
    {
        // Objects go back to pools by child name, and a name matching neither the check nor the
        // terminal point falls back to the NullPoint pool. Walking from the last child keeps the
        // remaining indexes valid if returning an object detaches it.
        if (_passPointRoot != null)
        {
            for (int i = _passPointRoot.childCount - 1; i >= 0; --i)
            {
                GameObject obj = _passPointRoot.GetChild(i).gameObject;
                string name = obj.name.Trim();
                PassCfgInfo.PointType pointType = PassCfgInfo.PointType.NullPoint;
                if (name == "FX_PassPoint_Null")
                {
                    pointType = PassCfgInfo.PointType.NullPoint;
                }
                else if(name == "FX_PassPoint_Check")
                {
                    pointType = PassCfgInfo.PointType.CheckPoint;
                }
                else if (name == "FX_PassPoint_Terminal")
                {
                    pointType = PassCfgInfo.PointType.TerminalPoint;
                }
                ReturnPassPointToPool(pointType, obj);
            }
        }

        // Blocks are put back under their scene objects rather than destroyed, so each scene
        // object stays whole while the lookups are cleared.
        foreach (var areaKv in _areas)
        {
            var areaData = areaKv.Value;
            foreach (var sceneKv in areaData.Scenes)
            {
                var sceneData = sceneKv.Value;
                foreach (var blockKv in sceneData.Blocks)
                {
                    var block = blockKv.Value;
                    block.parent = sceneData.SceneObj;
                }
            }
        }
        _areas.Clear();

        if (_sceneBlockCfg != null)
        {
            _sceneBlockCfg.Clear();
        }
        _sceneBlockCfg = null;
        UsingBlocks.Clear();
        _curSceneBlockIndex = 0;
        _curPassIndex = 0;
        _isInit = false;
        _taskMgr.ClearTasks();
        _areas.Clear();
        TotalMileage = 0;
        _currentMileage = 0;
        _callback = null;
        _isInit = false;
        _start = false;
    }

    /// <summary>
    /// Destroys every registered block and scene object immediately, then the three pass point
    /// pools.
    /// </summary>
    public void DestoryAll()
    {
        foreach (var areaKv in _areas)
        {
            var areaData = areaKv.Value;
            foreach (var sceneKv in areaData.Scenes)
            {
                var sceneData = sceneKv.Value;
                foreach (var blockKv in sceneData.Blocks)
                {
                    var block = blockKv.Value;
                    block.parent = sceneData.SceneObj;
                    GameObject.DestroyImmediate(block.gameObject);
                }
                GameObject.DestroyImmediate(sceneData.SceneObj.gameObject);
            }
        }
        PoolMgr.DestoryPool(PassPoint_Null_DataName);
        PoolMgr.DestoryPool(PassPoint_Check_DataName);
        PoolMgr.DestoryPool(PassPoint_Terminal_DataName);
    }

    /// <summary>
    /// Moves the area root, and with it every block already parented under it, to the lane point's
    /// position.
    /// </summary>
    public void Start(LanePoint lanePoint)
    {
        Debug.Log("[AreaManager.Start]");
        AreaRoot.position = lanePoint.Position;
    }

    private float _startPassMileage = 0;

    private bool _start = false;

    /// <summary>
    /// Placement starts from the block whose Roadway is roadway, or from the first block if none
    /// matches. Subtracting mileage up front pushes the first point further in: with mileage 30, a
    /// first setting of 10 and a block length of 50, the point sits 40 into the block.
    /// </summary>
    public void StartPass(InfiniteRoadway roadway, float mileage)
    {
        Debug.Log("[AreaManager.StartPass]");

        _startPassMileage = mileage;
        _currentMileage = -_startPassMileage;
        TotalMileage = -_startPassMileage;

        int curUsingBlockIndex = 0;
        for (int i = 0; i < UsingBlocks.Count; ++i)
        {
            if (UsingBlocks[i].Roadway == roadway)
            {
                curUsingBlockIndex = i;
                break;
            }
        }

        // Each block from that one to the chain end goes through AddPassPoint in order; blocks
        // added later are handled in AddBlockImpl once _start is set.
        for (int i = curUsingBlockIndex; i < UsingBlocks.Count; ++i)
        {
            AddPassPoint(UsingBlocks[i]);
        }

        _start = true;
    }

    /// <summary>
    /// Rebuilds the chain from config row 0 and clears all pass points; _start goes false, so no
    /// points are placed until StartPass is called again.
    /// </summary>
    public void Restart()
    {
        Debug.Log("[AreaManager.Restart]");
        _currentMileage = -_startPassMileage;
        TotalMileage = -_startPassMileage;
        _curSceneBlockIndex = 0;
        _curPassIndex = 0;
        _currentMileage = 0;
        _start = false;
        for (int i = _passPointRoot.childCount - 1; i >= 0; --i)
        {
            GameObject obj = _passPointRoot.GetChild(i).gameObject;
            string name = obj.name.Trim();
            PassCfgInfo.PointType pointType = PassCfgInfo.PointType.NullPoint;
            if (name == "FX_PassPoint_Null")
            {
                pointType = PassCfgInfo.PointType.NullPoint;
            }
            else if (name == "FX_PassPoint_Check")
            {
                pointType = PassCfgInfo.PointType.CheckPoint;
            }
            else if (name == "FX_PassPoint_Terminal")
            {
                pointType = PassCfgInfo.PointType.TerminalPoint;
            }
            ReturnPassPointToPool(pointType, obj);
        }
        // RemoveBlock always takes index 0 and shrinks the list, so this empties the chain and
        // parks every block.
        while (UsingBlocks.Count > 0)
        {
            RemoveBlock();
        }
        for (int i = 0; i < UsingBlockCountMax; i++)
        {
            AddBlock(i);
        }
        // The first block's scene becomes the active scene setting, with no previous block to
        // switch off.
        UpdateSceneSetting(null, UsingBlocks[0]);

    }

    /// <summary>
    /// A type outside the three cases leaves obj where it is.
    /// </summary>
    public void ReturnPassPointToPool(PassCfgInfo.PointType type, GameObject obj)
    {
        switch(type)
        {
            case PassCfgInfo.PointType.NullPoint:
                PoolMgr.ReturnObjectToPool(PassPoint_Null_DataName, obj);
                break;
            case PassCfgInfo.PointType.CheckPoint:
                PoolMgr.ReturnObjectToPool(PassPoint_Check_DataName, obj);
                break;
            case PassCfgInfo.PointType.TerminalPoint:
                PoolMgr.ReturnObjectToPool(PassPoint_Terminal_DataName, obj);
                break;
        }
    }

    /// <summary>
    /// Shifts AreaRoot by the negated lane point position, so everything under it that was at that
    /// world position ends up at the world origin.
    /// </summary>
    public void OnPlayerSamplePointUpdate(LanePoint lanePoint)
    {
        AreaRoot.position -= lanePoint.Position;
    }

    /// <summary>
    /// The task manager only advances while initialised; these updates run the scene create and
    /// destroy tasks and Init's completion callback.
    /// </summary>
    public void OnIdle()
    {
        if (!_isInit)
        {
            return;
        }
        _taskMgr.Update();
    }

    /// <summary>
    /// Returns null for an index at or past the chain length.
    /// </summary>
    public BlockObject GetBlock(int index)
    {
        BlockObject bo = null;
        if (index < UsingBlocks.Count)
        {
            bo = UsingBlocks[index];
        }
        return bo;
    }

    /// <summary>
    /// Switches realtime lights off for the block being left and loads the entered block's render
    /// settings. Its lights come on only when EnableRealtimeLightRoot is set, and
    /// SceneSettingUpdateEvent reports the entered scene's object name.
    /// </summary>
    public void UpdateSceneSetting(BlockObject lastBo, BlockObject nextBo)
    {
        if (lastBo != null && lastBo.ParentSceneSetting != null && lastBo.ParentSceneSetting.RealtimeLightRoot != null)
        {
            lastBo.ParentSceneSetting.RealtimeLightRoot.gameObject.SetActive(false);
        }
        if(nextBo != null && nextBo.ParentSceneSetting != null)
        {
            nextBo.ParentSceneSetting.LoadRenderSettings();
            if(EnableRealtimeLightRoot && nextBo.ParentSceneSetting.RealtimeLightRoot != null)
            {
                nextBo.ParentSceneSetting.RealtimeLightRoot.gameObject.SetActive(true);
            }
            if(SceneSettingUpdateEvent != null)
            {
                SceneSettingUpdateEvent.Invoke(nextBo.ParentSceneSetting.gameObject.name, nextBo.ParentSceneSetting);
            }
        }
    }

    /// <summary>
    /// Invoked for every exit, whatever the uid, after any chain and scene updates.
    /// </summary>
    public Action<int, Roadway> OutOfRoadwayEvent;

    public void OnOutOfRoadway(int uid, InfiniteRoadway curRoadway)
    {
        if (uid == PlayerUID)
        {
            _curSceneBlockIndex++;
            // The first exits only move the index. From the second exit on, each exit adds the
            // config row after the chain's last block at the far end and rolls the scene window
            // forward.
            if (_curSceneBlockIndex > _initAddBlockIndex)
            {
                //Block
                int blockIndex = _curSceneBlockIndex - 2 + UsingBlockCountMax;
                // Example: on the second exit _curSceneBlockIndex is 2, so the row is 2 - 2 + 4 =
                // 4, the first after rows 0 to 3 laid at start; AddBlock wraps it modulo the row
                // count.
                AddBlock(blockIndex);

                //Scene
                int startIndex = PreLoadSceneBlockCount + ( _curSceneBlockIndex - _initAddBlockIndex);
                // Scenes of the current and the next roadway are kept regardless of the row window
                // below.
                string curSceneName = curRoadway.ParentBlock.ParentSceneSetting.transform.name;
                string nextSceneName = curRoadway.NextRoadway != null ? curRoadway.NextRoadway.ParentBlock.ParentSceneSetting.transform.name : string.Empty;
                List<string> delScenes = new List<string>();
                // For each loaded scene, the flag is set when the scene appears in a row from
                // _curSceneBlockIndex - 1 to startIndex - 1, cut at the list end. Only scenes
                // without the flag that are neither current nor next get queued for unloading.
                for (int i = 0; i < _loadedScenes.Count; ++i)
                {
                    string scene = _loadedScenes[i];
                    bool unload = false;
                    // Example: with 10 rows and exit 2, startIndex is 5 and nextStartIndex is -5,
                    // so rows 1 to 4 are checked. With 6 rows and exit 4, startIndex is 7 and
                    // nextStartIndex is 1, so rows 3 to 5 are checked, plus row 0 below as the
                    // wrapped part.
                    int nextStartIndex = startIndex - _sceneBlockCfg.Count;
                    int endIndex = nextStartIndex >= 0 ? _sceneBlockCfg.Count : startIndex;
                    for (int j = _curSceneBlockIndex - 1; j < endIndex; ++j)
                    {
                        string nameStr = _sceneBlockCfg[j].Replace("Area/", string.Empty);
                        if (!string.IsNullOrEmpty(nameStr))
                        {
                            // The scene name is the text before the first slash of the row once
                            // "Area/" is stripped, matching the names kept in _loadedScenes.
                            string rowSceneName = nameStr.Substring(0, nameStr.IndexOf('/'));
                            rowSceneName = rowSceneName.Trim();
                            if (rowSceneName == scene)
                            {
                                unload = true;
                                break;
                            }
                        }
                    }
                    // The first rows are checked as well only when the window runs past the last
                    // row, capped at the row count.
                    if (nextStartIndex > 0)
                    {
                        var count = nextStartIndex > _sceneBlockCfg.Count ? _sceneBlockCfg.Count : nextStartIndex;
                        for (int j = 0; j < count; ++j)
                        {
                            string nameStr = _sceneBlockCfg[j].Replace("Area/", string.Empty);
                            if (!string.IsNullOrEmpty(nameStr))
                            {
                                string rowSceneName = nameStr.Substring(0, nameStr.IndexOf('/'));
                                rowSceneName = rowSceneName.Trim();
                                if (rowSceneName == scene)
                                {
                                    unload = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (!unload && scene != curSceneName && scene != nextSceneName)
                    {
                        delScenes.Add(scene);
                    }
                }
                // Unloads are collected first, so _loadedScenes is not changed while it is being
                // iterated.
                for (int i = 0; i < delScenes.Count; ++i)
                {
                    UnloadScene(delScenes[i]);
                    _loadedScenes.Remove(delScenes[i]);
                }

                // Once startIndex passes the last row, no further scene is loaded here.
                if (startIndex < _sceneBlockCfg.Count)
                {
                    var nameStr = _sceneBlockCfg[startIndex];
                    if (!string.IsNullOrEmpty(nameStr))
                    {
                        // Keeps "Area/" and the scene name and drops the block segment; LoadScene
                        // ignores scenes already registered.
                        nameStr = nameStr.Substring(0, nameStr.LastIndexOf('/'));
                    }
                    LoadScene(nameStr);
                }
            }
        }
        if (OutOfRoadwayEvent != null)
        {
            OutOfRoadwayEvent.Invoke(uid, curRoadway);
        }
    }

    /// <summary>
    /// Preloads the distinct scenes of rows 0 through min(PreLoadSceneBlockCount, rows - 1): with 3
    /// rows and the default 4 that means rows 0 to 2, and with no rows nothing is loaded.
    /// </summary>
    private void PreLoadScenes()
    {
        List<string> preLoadScenes = new List<string>();
        int lastPreloadIndex = PreLoadSceneBlockCount < (_sceneBlockCfgRowCount - 1) ? PreLoadSceneBlockCount : (_sceneBlockCfgRowCount - 1);
        for (int i = 0; i <= lastPreloadIndex; ++i)
        {
            if (!string.IsNullOrEmpty(_sceneBlockCfg[i]))
            {
                string sceneAssetName = _sceneBlockCfg[i].Substring(0, _sceneBlockCfg[i].LastIndexOf('/'));
                if (!preLoadScenes.Contains(sceneAssetName))
                {
                    preLoadScenes.Add(sceneAssetName);
                }
            }
        }
        for (int i = 0; i < preLoadScenes.Count; ++i)
        {
            LoadScene(preLoadScenes[i]);
        }
    }

    /// <summary>
    /// 创建Scene
    /// </summary>
    private void LoadScene(string sceneAssetName)
    {
        if (string.IsNullOrEmpty(sceneAssetName))
        {
            return;
        }
        // A scene is identified by the text after the last slash, and its area by the part before
        // the first underscore; for example, "Area/Forest_A" gives scene "Forest_A" in area
        // "Forest".
        int lastSlash = sceneAssetName.LastIndexOf('/');
        string nameStr = lastSlash != -1 ? sceneAssetName.Substring(lastSlash + 1) : sceneAssetName;
        string areaName = nameStr;
        if (areaName.Contains("_"))
        {
            areaName = nameStr.Substring(0, nameStr.IndexOf('_'));
        }
        // A task is skipped only if the scene is already registered. Registration happens later,
        // in OnSceneCreated, so two calls made before then both queue a task.
        if (_areas.ContainsKey(areaName))
        {
            if (_areas[areaName].Scenes.ContainsKey(nameStr))
            {
                if (_areas[areaName].Scenes[nameStr] != null)
                {
                    return;
                }
            }
        }

        CreateSceneTask task = new CreateSceneTask();
        task.SceneName = sceneAssetName;
        task.SceneCreatedEvent += OnSceneCreated;
        _taskMgr.AddTask(task);
    }

    /// <summary>
    /// Removes the scene from its area's lookup right away and queues destruction of its object;
    /// callers remove it from _loadedScenes themselves, and the area entry stays even when it has
    /// no scenes left.
    /// </summary>
    public void UnloadScene(string sceneAssetName)
    {
        if (string.IsNullOrEmpty(sceneAssetName))
        {
            return;
        }
        int lastSlash = sceneAssetName.LastIndexOf('/');
        string nameStr = lastSlash != -1 ? sceneAssetName.Substring(lastSlash + 1) : sceneAssetName;
        string areaName = nameStr.Contains("_") ? nameStr.Substring(0, nameStr.IndexOf('_')) : nameStr;
        if (_areas.ContainsKey(areaName))
        {
            if (_areas[areaName].Scenes.ContainsKey(nameStr))
            {
                if (_areas[areaName].Scenes[nameStr] != null)
                {
                    DestroySceneTask task = new DestroySceneTask(_areas[areaName].Scenes[nameStr].SceneObj);
                    _taskMgr.AddTask(task);
                    _areas[areaName].Scenes.Remove(nameStr);
                }
            }
        }
    }

    /// <summary>
    /// 往UsingBlocks里增加Block
    /// </summary>
    /// <param name="sceneBlockIndex"></param>
    private void AddBlock(int sceneBlockIndex)
    {
        // Adding to a full chain first drops the oldest block, so the chain never exceeds
        // UsingBlockCountMax.
        if (UsingBlocks.Count >= UsingBlockCountMax)
        {
            RemoveBlock();
        }
        // A row index is used when the config has at least UsingBlockCountMax rows (wrapping
        // modulo the row count) or when the index fits a shorter config; otherwise a random filler
        // is drawn. Example: with 6 rows, index 7 uses row 1; with 3 rows, index 3 draws a filler.
        bool blockIndexNormal = false;
        if (_sceneBlockCfgRowCount >= UsingBlockCountMax)
        {
            blockIndexNormal = true;
        }
        else
        {
            if (sceneBlockIndex < _sceneBlockCfgRowCount)
            {
                blockIndexNormal = true;
            }
        }

        if (blockIndexNormal)
        {
            sceneBlockIndex = sceneBlockIndex % _sceneBlockCfgRowCount;
            string cfgName = _sceneBlockCfg[sceneBlockIndex];
            cfgName = cfgName.Replace("Area/", string.Empty);
            // Example: "Area/Forest_A/Block_01" gives scene "Forest_A", area "Forest" and block
            // "Block_01", the same keys OnSceneCreated registers.
            string sceneAssetName = cfgName.Substring(0, cfgName.LastIndexOf('/'));
            sceneAssetName = sceneAssetName.Trim();
            string areaName = sceneAssetName;
            if (areaName.Contains("_"))
            {
                areaName = areaName.Substring(0, sceneAssetName.IndexOf('_'));
            }
            areaName = areaName.Trim();
            string blockName = cfgName.Substring(cfgName.LastIndexOf('/') + 1);
            blockName = blockName.Trim();
            // A row whose scene is not registered yet, or whose block is missing, is skipped with
            // a warning; if the chain was full, its oldest block was already removed above.
            if (!_areas.ContainsKey(areaName)
                || !_areas[areaName].Scenes.ContainsKey(sceneAssetName)
                || !_areas[areaName].Scenes[sceneAssetName].Blocks.ContainsKey(blockName))
            {
                Debug.LogWarning("[AreaManager.AddBlock]There is no block : " + cfgName);
                return;
            }
            Transform newBlock = _areas[areaName].Scenes[sceneAssetName].Blocks[blockName];
            AddBlockImpl(newBlock);
            // Remembers the area for the random filler branch.
            _curAreaName = areaName;
        }
        else
        {
            // Fillers come from every scene of the current area, taking only blocks not in the
            // chain; if all of them are in use, nothing is added.
            AreaData data = _areas[_curAreaName];
            List<Transform> unUsedBlocks = new List<Transform>();
            foreach (var sceneKv in data.Scenes)
            {
                foreach (var blockKv in sceneKv.Value.Blocks)
                {
                    BlockObject bo = blockKv.Value.GetComponent<BlockObject>();
                    if (!UsingBlocks.Contains(bo))
                    {
                        unUsedBlocks.Add(blockKv.Value);
                    }
                }
            }
            if (unUsedBlocks.Count == 0)
            {
                return;
            }
            Transform newBlock = unUsedBlocks[UnityEngine.Random.Range(0, unUsedBlocks.Count)];

            AddBlockImpl(newBlock);
        }
    }

    /// <summary>
    /// 从UsingBlocks里删除Block
    /// </summary>
    private void RemoveBlock()
    {
        // Unlinks the oldest block's roadway, puts the block back under its scene setting at the
        // parking position with its rotation reset, and destroys any child named CheckPoint
        // immediately.
        if (UsingBlocks.Count > 0)
        {
            var block = UsingBlocks[0];
            block.Roadway.LastRoadway = null;
            block.Roadway.NextRoadway = null;
            UsingBlocks[0].ThisTransform.parent = UsingBlocks[0].ParentSceneSetting.transform;
            UsingBlocks[0].ThisTransform.position = _hidePos;
            UsingBlocks[0].ThisTransform.localRotation = Quaternion.identity;
            var checkPoint= block.ThisTransform.Find("CheckPoint");
            if (checkPoint != null)
            {
                GameObject.DestroyImmediate(checkPoint.gameObject);
            }
            if (UsingBlocks.Count > 1)
            {
                // The new head of the chain keeps no back link to the removed roadway.
                UsingBlocks[1].Roadway.LastRoadway = null;
            }
            UsingBlocks.RemoveAt(0);
        }
    }

    /// <summary>
    /// Looks the scene object up with GameObject.Find, which only finds active objects, so a scene
    /// whose object isn't found is dropped silently and never registered.
    /// </summary>
    private void OnSceneCreated(string sceneAssetName)
    {
        int lastSlash = sceneAssetName.LastIndexOf('/');
        string nameStr = lastSlash != -1 ? sceneAssetName.Substring(lastSlash + 1) : sceneAssetName;
        string areaName = nameStr;
        if (areaName.Contains("_"))
        {
            areaName = areaName.Substring(0, nameStr.IndexOf('_'));
        }
        GameObject sceneObj = GameObject.Find(nameStr);
        if (sceneObj == null)
        {
            return;
        }
        var sceneTrans = sceneObj.transform;

        // Lights are switched off at load; UpdateSceneSetting turns them on for the scene the
        // chain enters.
        if(EnableRealtimeLightRoot)
        {
            var setting = sceneTrans.GetComponent<SceneSetting>();
            if(setting != null)
            {
                if(setting.RealtimeLightRoot != null)
                {
                    setting.RealtimeLightRoot.gameObject.SetActive(false);
                }
            }
        }


        if (_areas.ContainsKey(areaName))
        {
            // The first child of a scene whose name ends in "_Tunnel" becomes the area's
            // ExitBlockObj, but only if none is set yet.
            if(nameStr.EndsWith("_Tunnel"))
            {
                if(_areas[areaName].ExitBlockObj == null)
                {
                    _areas[areaName].ExitBlockObj = sceneTrans.GetChild(0);
                }
            }

            // For a scene already registered, only Block_ children not yet keyed are added, with
            // any " (UnityEngine.Transform)" suffix removed from their name.
            if (_areas[areaName].Scenes.ContainsKey(nameStr))
            {
                for (int i = 0; i < sceneTrans.childCount; ++i)
                {
                    var child = sceneTrans.GetChild(i);
                    if (child.name.StartsWith("Block_") && !_areas[areaName].Scenes[nameStr].Blocks.ContainsKey(child.name))
                    {
                        if (child.name.EndsWith(" (UnityEngine.Transform)"))
                        {
                            child.name = child.name.Replace(" (UnityEngine.Transform)", string.Empty);
                        }
                        _areas[areaName].Scenes[nameStr].Blocks[child.name] = child;
                        child.position = _hidePos;
                    }
                }
            }
            else
            {
                // A new scene has every Block_ child keyed by name and parked at _hidePos, and its
                // name is added to _loadedScenes.
                var sceneData = new SceneData();
                sceneData.Name = nameStr;
                sceneData.SceneObj = sceneTrans;
                for (int i = 0; i < sceneTrans.childCount; ++i)
                {
                    var child = sceneTrans.GetChild(i);
                    if (child.name.StartsWith("Block_"))
                    {
                        sceneData.Blocks[child.name] = child;
                        child.position = _hidePos;
                    }
                }
                _areas[areaName].Scenes[sceneData.Name] = sceneData;
                _loadedScenes.Add(sceneData.Name);
            }
        }
        else
        {
            // The first scene of an area creates the AreaData, with that scene's object as
            // AreaObj.
            var areaData = new AreaData();
            areaData.Name = areaName;
            areaData.AreaObj = sceneTrans;
            if (nameStr.EndsWith("_Tunnel"))
            {
                areaData.ExitBlockObj = sceneTrans.GetChild(0);
            }
            var sceneData = new SceneData();
            sceneData.Name = nameStr;
            sceneData.SceneObj = sceneTrans;
            for (int i = 0; i < sceneTrans.childCount; ++i)
            {
                var child = sceneTrans.GetChild(i);
                if (child.name.StartsWith("Block_"))
                {
                    sceneData.Blocks[child.name] = child;
                    child.position = _hidePos;
                }
            }
            areaData.Scenes[sceneData.Name] = sceneData;
            _loadedScenes.Add(sceneData.Name);
            _areas[areaData.Name] = areaData;
        }
    }

    /// <summary>
    /// Creates the three pools one after another through their completion callbacks; the first
    /// blocks are laid only after the last pool exists, so pass point placement can draw from all
    /// three.
    /// </summary>
    private void OnInitCompleted()
    {
        PoolMgr.CreatePool(PassPoint_Null_DataName, AssetPriorityLevel.Normal, AssetType.Synchronized, 4, () =>
         {
             PoolMgr.CreatePool(PassPoint_Check_DataName, AssetPriorityLevel.Normal, AssetType.Synchronized, 6, () =>
             {
                 PoolMgr.CreatePool(PassPoint_Terminal_DataName, AssetPriorityLevel.Normal, AssetType.Synchronized, 4, () =>
                 {
                     for (int i = 0; i < UsingBlockCountMax; ++i)
                     {
                         AddBlock(i);
                     }
                     // The first block's scene settings are applied before the caller hears of
                     // success.
                     UpdateSceneSetting(null, UsingBlocks[0]);
                     if (_callback != null)
                     {
                         _result.ResponseCode = (int)AreaCreateErrorCode.Success;
                         _callback(_result);
                     }
                 });
             });
         });
    }

    /// <summary>
    /// The first block goes to the world origin with zero rotation; each later block starts at the
    /// previous last block's EndPoint and faces along its forward axis, so blocks join end to end.
    /// </summary>
    private void AddBlockImpl(Transform newBlock)
    {
        if (UsingBlocks.Count == 0)
        {
            newBlock.position = Vector3.zero;
            newBlock.localEulerAngles = Vector3.zero;
        }
        else
        {
            newBlock.position = UsingBlocks[UsingBlocks.Count - 1].EndPoint.position;
            newBlock.rotation = Quaternion.LookRotation(UsingBlocks[UsingBlocks.Count - 1].EndPoint.forward);
        }

        BlockObject bo = newBlock.GetComponent<BlockObject>();
        if (bo == null)
        {
            bo = newBlock.gameObject.AddComponent<BlockObject>();
        }
        bo.Init();
        // Unity keeps the world position when the parent changes, so the block stays where it was
        // just placed and from now on moves with AreaRoot.
        bo.ThisTransform.parent = AreaRoot;
        UsingBlocks.Add(bo);
        if (BlockChangedEvent != null)
        {
            BlockChangedEvent(bo);
        }

        // Links the previous last roadway and the new one to each other in both directions.
        BlockObject last = (UsingBlocks.Count > 1) ? UsingBlocks[UsingBlocks.Count - 2] : null;
        if (last != null)
        {
            last.Roadway.NextRoadway = bo.Roadway;
            bo.Roadway.LastRoadway = last.Roadway;
        }
        bo.ToggleSceneHide(false);

        // Only blocks that have both children get them switched; a block missing either keeps its
        // layout as authored.
        Transform one_way = newBlock.Find("Scene/one_way");
        Transform two_way = newBlock.Find("Scene/two_way");
        if (one_way != null && two_way != null)
        {
            if (TwoWay)
            {
                one_way.gameObject.SetActive(false);
                two_way.gameObject.SetActive(true);
            }
            else
            {
                one_way.gameObject.SetActive(true);
                two_way.gameObject.SetActive(false);
            }
        }

        // Before StartPass, blocks carry no pass points; after it, each new block adds to the
        // mileage and may receive a point.
        if (_start)
        {
            AddPassPoint(bo);
        }
    }

    /// <summary>
    /// Places at most one pass point in this block. If the distance covered plus the block length
    /// reaches the current setting's Mileage, the point sits Mileage minus covered into the block,
    /// and covered restarts at what remains past it. Example: covered -30, block 50, setting 10
    /// puts the point at 40, and covered becomes 10. Expects a non-empty settings list.
    /// </summary>
    private void AddPassPoint(BlockObject bo)
    {
        int index = _curPassIndex < _passCfgInfoList.Count ? _curPassIndex : _passCfgInfoList.Count - 1;
        if ((bo.Roadway.TotalMileage + _currentMileage) >= _passCfgInfoList[index].Mileage)
        {
            float mile = _passCfgInfoList[index].Mileage - _currentMileage;
            if (mile > 0)
            {
                // Once _curPassIndex passes the list end, the type cycles through the list while
                // the mileage check above stays on the last entry.
                int curPassIndex = _curPassIndex % _passCfgInfoList.Count;
                PassCfgInfo info = _passCfgInfoList[curPassIndex];
                LanePoint point = bo.Roadway.GetPoint(mile);
                switch (info.Type)
                {
                    case PassCfgInfo.PointType.NullPoint:
                        GameObject obj = PoolMgr.GetObjectFromPool(PassPoint_Null_DataName);
                        obj.transform.parent = _passPointRoot;
                        // Each point stands 2.5 units above the road point, faces along the road,
                        // and goes on MarkPointLayer with a PassPoint that carries its settings.
                        obj.transform.position = point.Position + new Vector3(0, 2.5f, 0);
                        obj.transform.rotation = Quaternion.LookRotation(point.Direction);
                        Utility.SetLayer(obj, MarkPointLayer);
                        PassPoint pointObj = obj.GetComponent<PassPoint>();
                        if (pointObj == null)
                        {
                            pointObj = obj.AddComponent<PassPoint>();
                        }
                        pointObj.Info = info;
                        break;
                    case PassCfgInfo.PointType.CheckPoint:
                        // Check and terminal points are placed only when the pass mode includes
                        // them, yet _curPassIndex still advances past their settings.
                        if (HasCheckPoint)
                        {
                            GameObject checkObj = PoolMgr.GetObjectFromPool(PassPoint_Check_DataName);
                            checkObj.transform.parent = _passPointRoot;
                            checkObj.transform.position = point.Position + new Vector3(0, 2.5f, 0);
                            checkObj.transform.rotation = Quaternion.LookRotation(point.Direction);
                            Utility.SetLayer(checkObj, MarkPointLayer);
                            PassPoint checkPointObj = checkObj.GetComponent<PassPoint>();
                            if (checkPointObj == null)
                            {
                                checkPointObj = checkObj.AddComponent<PassPoint>();
                            }
                            checkPointObj.Info = info;
                        }
                        break;
                    case PassCfgInfo.PointType.TerminalPoint:
                        if (HasTerminalPoint)
                        {
                            GameObject terminalObj = PoolMgr.GetObjectFromPool(PassPoint_Terminal_DataName);
                            terminalObj.transform.parent = _passPointRoot;
                            terminalObj.transform.position = point.Position + new Vector3(0, 2.5f, 0);
                            terminalObj.transform.rotation = Quaternion.LookRotation(point.Direction);
                            Utility.SetLayer(terminalObj, MarkPointLayer);
                            PassPoint terminalPointObj = terminalObj.GetComponent<PassPoint>();
                            if (terminalPointObj == null)
                            {
                                terminalPointObj = terminalObj.AddComponent<PassPoint>();
                            }
                            terminalPointObj.Info = info;
                        }
                        break;
                }
                _curPassIndex++;
            }
            // Covered distance restarts from the point. When mile is not positive, nothing is
            // placed and the index stays put, but covered still becomes the block length minus
            // mile.
            _currentMileage = bo.Roadway.TotalMileage - mile;
            TotalMileage += bo.Roadway.TotalMileage;
        }
        else
        {
            // The block ends before the next point is due, so its whole length is added to the
            // covered distance. Example: covered 10, block 50, setting 100 gives 60.
            _currentMileage += bo.Roadway.TotalMileage;
            TotalMileage += bo.Roadway.TotalMileage;
        }
    }
}

/// <summary>
/// Groups scenes that share the name part before the first underscore; AreaObj is the first scene
/// registered for the area, and ExitBlockObj is the first child of a "_Tunnel" scene.
/// </summary>
internal class AreaData
{
    public Transform AreaObj;

    public string Name = string.Empty;

    public Dictionary<string, SceneData> Scenes = new Dictionary<string, SceneData>();

    public Transform ExitBlockObj;
}

/// <summary>
/// One loaded scene object with its Block_ children keyed by child name, filled by OnSceneCreated
/// and read by AddBlock.
/// </summary>
internal class SceneData
{
    public Transform SceneObj;

    public string Name = string.Empty;

    public Dictionary<string, Transform> Blocks = new Dictionary<string, Transform>();
}
