/*
 * Builds road areas through World.Road and checks AreaManager, BlockObject and InfiniteRoadway:
 * blocks chained end to start in a sliding window, pass points placed by running mileage, the
 * window rolling ahead of the player, and teardown through UnInit or DestoryAll. Road(5, 200, ...)
 * yields Block_0 to Block_4 spaced 200 apart. Pass makes one pass-point config, and Names lists
 * block names in window order so a single assert can compare the whole window. The last tests call
 * InfiniteRoadway's static lane helpers directly.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;
using Xunit;

public class RoadTests
{
    /// <summary>
    /// Every config uses a countdown of 30; only the type and mileage vary between tests.
    /// </summary>
    private static PassCfgInfo Pass(PassCfgInfo.PointType type, float mileage)
    {
        return new PassCfgInfo { Type = type, Mileage = mileage, CountDown = 30 };
    }

    private static string[] Names(List<BlockObject> blocks)
    {
        // ConvertAll keeps the list order, so the array follows the window from its first block.
        return blocks.ConvertAll(b => b.name).ToArray();
    }

    // AreaManager.Init finds the configured scene, chains four blocks end to start and calls back.
    [Fact]
    public void InitChainsTheConfiguredBlocksEndToStart()
    {
        World.Reset();

        // Five blocks of 200 are made, but only four are in use, laid at z 0, 200, 400 and 600.
        // The fifth, Block_4, stays in the scene, parked at (1000,1000,1000).
        CreateAreaResult result = World.Road(5, 200, PassModeTemplate.Cd_Cp_Tp, Pass(PassCfgInfo.PointType.NullPoint, 150));

        List<BlockObject> blocks = AreaManager.Instance.UsingBlocks;
        Assert.Equal((int)AreaCreateErrorCode.Success, result.ResponseCode);
        Assert.Equal(new[] { "Block_0", "Block_1", "Block_2", "Block_3" }, Names(blocks));
        for (int i = 0; i < 4; i++)
        {
            Assert.Same(AreaManager.Instance.AreaRoot, blocks[i].transform.parent);
            Assert.Equal(new Vector3(0, 0, 200 * i), blocks[i].transform.position);
            // Each roadway links back to the previous one and forward to the next. The first has
            // no LastRoadway and the last has no NextRoadway.
            Assert.Same(i > 0 ? blocks[i - 1].Roadway : null, blocks[i].Roadway.LastRoadway);
            Assert.Same(i < 3 ? blocks[i + 1].Roadway : null, blocks[i].Roadway.NextRoadway);
        }
        Transform spare = GameObject.Find("Area_1/Block_4").transform;
        Assert.Equal(new Vector3(1000, 1000, 1000), spare.position);
        Assert.NotNull(AreaManager.Instance.AreaRoot.Find("DP_PassPoint"));
    }

    // A pass point falls in the block where the running mileage reaches it; checkpoint and terminal only in modes that have them.
    [Theory]
    [InlineData(PassModeTemplate.Cd_Cp_Tp, 3)]
    [InlineData(PassModeTemplate.NCd_NCp_NTp, 1)]
    public void StartPassPlacesPassPointsWhereTheMileageFalls(PassModeTemplate mode, int placed)
    {
        World.Reset();
        // Mileages add up as they go: 150, then 150+300 = 450, then 450+300 = 750, each inside one
        // of the four 200-long blocks. Every point sits 2.5 above the road on the mark-point
        // layer.
        World.Road(4, 200, mode, Pass(PassCfgInfo.PointType.NullPoint, 150), Pass(PassCfgInfo.PointType.CheckPoint, 300), Pass(PassCfgInfo.PointType.TerminalPoint, 300));

        AreaManager.Instance.StartPass(AreaManager.Instance.UsingBlocks[0].Roadway, 0);

        Transform root = AreaManager.Instance.AreaRoot.Find("DP_PassPoint");
        // Cd_Cp_Tp places all three points. NCd_NCp_NTp places only the NullPoint, so its one
        // child is FX_PassPoint_Null at 150.
        Assert.Equal(placed, root.childCount);
        string[] names = { "FX_PassPoint_Null", "FX_PassPoint_Check", "FX_PassPoint_Terminal" };
        float[] z = { 150, 450, 750 };
        for (int i = 0; i < placed; i++)
        {
            Transform point = root.GetChild(i);
            Assert.Equal(names[i], point.name);
            Assert.Equal(new Vector3(0, 2.5f, z[i]), point.position);
            Assert.Equal(AreaManager.MarkPointLayer, point.gameObject.layer);
            // Casting i relies on the types being NullPoint, CheckPoint and TerminalPoint in that
            // order, matching the names and configs above.
            Assert.Equal((PassCfgInfo.PointType)i, point.GetComponent<PassPoint>().Info.Type);
        }
        // Four blocks of 200 give a total mileage of 800 in either mode.
        Assert.Equal(800, AreaManager.Instance.TotalMileage);
    }

    // The player leaving its second block adds a block at the far end and drops the first; a car made then stands on the
    // first block, not on the player; Restart rebuilds from row 0.
    [Fact]
    public void PlayerLeavingBlocksRollsTheWindowAndRestartRebuildsIt()
    {
        World.Reset();
        // Six blocks of only 40 make the window roll quickly, and the first two checkpoints fall
        // at mileage 30 and 70.
        World.Road(6, 40, PassModeTemplate.Cd_Cp_Tp, Pass(PassCfgInfo.PointType.CheckPoint, 30), Pass(PassCfgInfo.PointType.CheckPoint, 40));
        List<BlockObject> blocks = AreaManager.Instance.UsingBlocks;
        AreaManager.Instance.StartPass(blocks[0].Roadway, 0);
        World.CarModel("Racer");
        int uid = CarManager.Instance.CreateCar(new CarSetting { AssetName = "Car/Racer", IsPlayer = true });
        Car car = CarManager.Instance.GetCar(uid);
        AreaManager.Instance.PlayerUID = uid;
        car.Play();
        // The player is known to AreaManager through PlayerUID, and its speed is set to 50 before
        // World.Drive.
        car.CurStatus.Speed = 50;

        World.Drive(60);

        // The window has moved on by one block. Block_0 has left it, and Block_4 has joined at the
        // far end, linked to Block_3's roadway and placed on its EndPoint. The new first block has
        // no LastRoadway.
        Assert.Equal(new[] { "Block_1", "Block_2", "Block_3", "Block_4" }, Names(blocks));
        Assert.Same(blocks[3].Roadway, blocks[2].Roadway.NextRoadway);
        Assert.Same(blocks[2].Roadway, blocks[3].Roadway.LastRoadway);
        Assert.Null(blocks[0].Roadway.LastRoadway);
        Assert.True((blocks[3].transform.position - blocks[2].EndPoint.position).magnitude < 1e-3f);
        Assert.True((car.transform.position - new Vector3(InfiniteRoadway.LaneHorizontals[1], 0, 0)).magnitude < 1e-3f);
        Transform passPoints = AreaManager.Instance.AreaRoot.Find("DP_PassPoint");
        Assert.Equal(5, passPoints.childCount);

        // The NPC car is made after the roll; an empty hit list after one more drive call shows it
        // did not appear on the player.
        List<Car> hits = new List<Car>();
        car.ImpactCarEvent += hits.Add;
        CarManager.Instance.CreateCar(new CarSetting { AssetName = "Car/Racer", ControlType = CarSetting.CarControlType.NPCTraffic });
        World.Drive(1);
        Assert.Empty(hits);

        // A UID other than the player's leaving the first block does not move the window.
        AreaManager.Instance.OnOutOfRoadway(uid + 1, blocks[0].Roadway);
        Assert.Equal("Block_1", blocks[0].name);

        // Restart rebuilds the window from Block_0 at the origin, relinks it, clears the pass
        // points and resets the mileage to 0.
        AreaManager.Instance.Restart();

        Assert.Equal(new[] { "Block_0", "Block_1", "Block_2", "Block_3" }, Names(blocks));
        Assert.Equal(Vector3.zero, blocks[0].transform.position);
        Assert.Same(blocks[1].Roadway, blocks[0].Roadway.NextRoadway);
        Assert.Equal(0, passPoints.childCount);
        Assert.Equal(0, AreaManager.Instance.TotalMileage);
    }

    // UnInit hands the pass points back to the pool and the blocks back to their scene; DestoryAll destroys scene, blocks and pools.
    [Fact]
    public void UnInitReturnsPassPointsAndDestoryAllDestroysTheArea()
    {
        // A first area is built and destroyed to check DestoryAll. Unity's overloaded == reports
        // each destroyed object as null.
        World.Reset();
        World.Road(4, 200, PassModeTemplate.NCd_NCp_NTp, Pass(PassCfgInfo.PointType.NullPoint, 150));
        AreaManager.Instance.StartPass(AreaManager.Instance.UsingBlocks[0].Roadway, 0);
        Transform passPoints = AreaManager.Instance.AreaRoot.Find("DP_PassPoint");
        GameObject point = passPoints.GetChild(0).gameObject;
        Transform scene = GameObject.Find("Area_1").transform;
        BlockObject block = AreaManager.Instance.UsingBlocks[0];

        AreaManager.Instance.DestoryAll();

        Assert.True(scene == null && block == null && point == null);

        // A second area is built to check UnInit, which keeps the objects alive.
        World.Reset();
        World.Road(4, 200, PassModeTemplate.NCd_NCp_NTp, Pass(PassCfgInfo.PointType.NullPoint, 150));
        AreaManager.Instance.StartPass(AreaManager.Instance.UsingBlocks[0].Roadway, 0);
        passPoints = AreaManager.Instance.AreaRoot.Find("DP_PassPoint");
        point = passPoints.GetChild(0).gameObject;
        block = AreaManager.Instance.UsingBlocks[0];

        AreaManager.Instance.UnInit();

        Assert.Equal(0, passPoints.childCount);
        Assert.False(point.activeSelf);
        // The pool hands back the same inactive pass point, so UnInit returned it to the pool
        // rather than destroying it.
        Assert.Same(Core.PoolMgr.GetObjectFromPool("Effect/FX_PassPoint_Null"), point);
        Assert.Empty(AreaManager.Instance.UsingBlocks);
        // The block is parented back to its Area_1 scene, while the manager's list of blocks in
        // use is emptied.
        Assert.Equal("Area_1", block.transform.parent.name);
    }

    // BlockObject.Init finds its roadway, end point and SceneHide; SceneHide toggles; reflection goes only to water materials.
    [Fact]
    public void BlockObjectInitsAndTogglesItsSceneParts()
    {
        World.Reset();
        Transform scene = new GameObject("Area_1").transform;
        SceneSetting setting = scene.gameObject.AddComponent<SceneSetting>();
        // World.Block makes a block of five points 10 apart, so its roadway measures 40.
        Transform tf = World.Block(scene, "Block_0", 5, 10);
        GameObject hide = World.Child(tf, "SceneHide").gameObject;
        // The Water renderer holds one water-shader material and one Standard material, to show
        // that the reflection texture goes only to the first.
        Material water = new Material(Shader.Find("Custom/RealtimeReflectionInWaterFlow"));
        Material ground = new Material(Shader.Find("Standard"));
        MeshRenderer renderer = World.Child(World.Child(World.Child(tf, "Scene"), "Static"), "Water").gameObject.AddComponent<MeshRenderer>();
        renderer.sharedMaterials = new[] { water, ground };
        BlockObject block = tf.gameObject.AddComponent<BlockObject>();
        Texture texture = new Texture();

        // Init finds the scene's SceneSetting through the parent, links the roadway back to the
        // block and finds the EndPoint child.
        block.Init();
        block.ToggleSceneHide(false);
        block.SetReflectTexture(texture);

        Assert.True(block.IsInit);
        Assert.Same(setting, block.ParentSceneSetting);
        Assert.Same(block, block.Roadway.ParentBlock);
        Assert.Equal(40, block.Roadway.TotalMileage, 3);
        Assert.Same(tf.Find("EndPoint"), block.EndPoint);
        Assert.False(hide.activeSelf);
        // renderer.materials gives the renderer its own material copies, so the shared water
        // material keeps no texture.
        Assert.Same(texture, renderer.materials[0].GetTexture("_ReflectionTex"));
        Assert.Null(renderer.materials[1].GetTexture("_ReflectionTex"));
        Assert.Null(water.GetTexture("_ReflectionTex"));
        block.ToggleSceneHide(true);
        Assert.True(hide.activeSelf);
    }

    // Roadway editing: points added dist apart at either end, linked to their neighbours, and deleted again.
    [Fact]
    public void RoadwayAddsAndDeletesLanePointsAtBothEnds()
    {
        World.Reset();
        // The block comes with its forward lanes; a backward lane of five points is added by hand
        // at x 5, running from z 40 down to 0.
        Transform tf = World.Block(new GameObject("Area_1").transform, "Block_0", 5, 10);
        Transform backward = World.Child(tf.Find("Roadway"), "Backward_Lane_0");
        backward.gameObject.AddComponent<Lane>();
        for (int p = 0; p < 5; p++)
        {
            World.Child(backward, "P" + p).localPosition = new Vector3(5, 0, 40 - p * 10);
            backward.GetChild(p).gameObject.AddComponent<Point>();
        }
        InfiniteRoadway road = tf.GetComponentInChildren<InfiniteRoadway>();
        road.Init();
        Lane lane0 = road.ForwardLanes[0];
        Lane lane1 = road.ForwardLanes[1];

        // AddForwardLanePoint(7) extends every lane 7 past the far end, to z 47.
        // AddBackwardLanePoint(3) extends every lane 3 before the start, to z -3. Mileage goes
        // from 40 to 50, and the backward lane, which runs the other way, now starts at 47.
        road.AddForwardLanePoint(7);
        road.AddBackwardLanePoint(3);

        Assert.Equal(50, road.TotalMileage, 3);
        Assert.Equal(50, road.BackwardLanes[0].TotalLength, 3);
        Assert.Equal(new Vector3(0, 0, -3), lane0.Points[0].transform.position);
        Assert.Equal(new Vector3(0, 0, 47), lane0.Points[6].transform.position);
        Assert.Equal(new Vector3(5, 0, 47), road.BackwardLanes[0].Points[0].transform.position);
        // New points are linked sideways like the old ones: lane 1 is left of lane 0, and lane 0
        // is right of lane 1.
        Assert.Same(lane1.Points[6], lane0.Points[6].LeftPt);
        Assert.Same(lane0.Points[0], lane1.Points[0].RightPt);
        // Mileage 43, counted from the new start at -3, lands at z 40.
        Assert.Equal(new Vector3(0, 0, 40), lane0.GetPoint(43).Position);

        // Deleting once at each end undoes both additions and numbers lane 0 from index 0 again.
        road.DeleteForwardLanePoint();
        road.DeleteBackwardLanePoint();

        Assert.Equal(40, road.TotalMileage, 3);
        Assert.Equal(40, road.BackwardLanes[0].TotalLength, 3);
        Assert.Equal(0, lane0.Points[0].Index);
    }

    // Lane index from a lateral offset (0 matches no lane).
    [Theory]
    [InlineData(6f, 0)]
    [InlineData(3.75f, 1)]
    [InlineData(-1f, 2)]
    [InlineData(-3.75f, 3)]
    [InlineData(0f, -1)]
    public void InfiniteRoadwayMapsOffsetsToLanes(float horizontal, int lane)
    {
        // Positive offsets fall in lanes 0 and 1 and negative offsets in lanes 2 and 3, with the
        // larger magnitude in the outer lane.
        Assert.Equal(lane, InfiniteRoadway.GetLaneIndex(horizontal));
    }

    // A lane's lateral offset and its one-way and two-way NPC top speeds; an index out of range gives 0 and NPCSpeedMin.
    [Fact]
    public void InfiniteRoadwayGivesLaneOffsetsAndNpcSpeeds()
    {
        // Lane 3 sits at -5.625, and lane 4, being out of range, gives 0. An out-of-range index on
        // either speed table gives NPCSpeedMin.
        Assert.Equal(-5.625f, InfiniteRoadway.GetLaneHorizontal(3), 4);
        Assert.Equal(0f, InfiniteRoadway.GetLaneHorizontal(4));
        Assert.Equal(13.97f, InfiniteRoadway.GetLaneOneWayNPCTopSpeed(3), 2);
        Assert.Equal(InfiniteRoadway.NPCSpeedMin, InfiniteRoadway.GetLaneOneWayNPCTopSpeed(-1));
        Assert.Equal(11.76f, InfiniteRoadway.GetLaneTwoWayNPCTopSpeed(1), 2);
        Assert.Equal(InfiniteRoadway.NPCSpeedMin, InfiniteRoadway.GetLaneTwoWayNPCTopSpeed(4));
    }
}
