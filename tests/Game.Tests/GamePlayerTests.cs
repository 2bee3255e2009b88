using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GamePlayerTests
{
    private List<GamePlayer.GameOverType> _overs = new List<GamePlayer.GameOverType>();
    private List<Transform> _causes = new List<Transform>();

    // A started GamePlayer on the player car, on a road of 200 m blocks; with no axes the racer control holds the speed.
    private GamePlayer Play(PassModeTemplate mode, float speed, float mileage, params PassCfgInfo[] passes)
    {
        World.Reset();
        World.Road(4, 200, mode, passes);
        World.CarModel("Racer");
        int uid = CarManager.Instance.CreateCar(new CarSetting { AssetName = "Car/Racer", IsPlayer = true });
        AreaManager.Instance.PlayerUID = uid;
        Car car = CarManager.Instance.GetCar(uid);
        GamePlayer player = car.gameObject.AddComponent<GamePlayer>();
        World.Drive(1);
        player.Init(mode, new List<PassCfgInfo>(passes));
        player.GameOverEvent += (type, cause) =>
        {
            _overs.Add(type);
            _causes.Add(cause);
        };
        car.Play();
        car.CurStatus.Speed = speed;
        car.CurStatus.RoadwayMileage = mileage;
        player.Play();
        return player;
    }

    // An NPC car holding its speed in a lane from the given roadway mileage, placed there at once.
    private static Car Npc(float mileage, int lane, float speed)
    {
        CarSetting setting = new CarSetting { AssetName = "Car/Racer", ControlType = CarSetting.CarControlType.NPCTraffic, SpeedMin = speed };
        setting.Attribute.TopSpeed = speed;
        Car npc = CarManager.Instance.GetCar(CarManager.Instance.CreateCar(setting));
        npc.CurStatus.RoadwayMileage = mileage;
        npc.CurStatus.RoadwayLaneIndex = lane;
        npc.CurStatus.RoadwayHorizontal = InfiniteRoadway.LaneHorizontals[lane];
        npc.Play();
        npc.OnIdle();
        return npc;
    }

    private static PassCfgInfo Pass(PassCfgInfo.PointType type, float mileage, float countDown)
    {
        return new PassCfgInfo { Type = type, Mileage = mileage, CountDown = countDown };
    }

    // Score and mileage at speed; the countdown running out fails a run with checkpoints, finishes one without;
    // Reset clears the scored mileage for the next run.
    [Theory]
    [InlineData(PassModeTemplate.Cd_Cp_NTp, GamePlayer.GameOverType.Failed_PassCountdown)]
    [InlineData(PassModeTemplate.Cd_NCp_NTp, GamePlayer.GameOverType.Finished)]
    public void ScoresAtSpeedUntilTheCountdownRunsOut(PassModeTemplate mode, GamePlayer.GameOverType over)
    {
        GamePlayer player = Play(mode, 50, 0, Pass(PassCfgInfo.PointType.CheckPoint, 5000, 2));
        int scoring = 0;
        player.ScoreMileageStartEvent += () => scoring++;

        World.Drive(30);

        Assert.InRange(player.Mileage, 45f, 52f);
        Assert.Equal(5, player.Score, 1);
        Assert.Equal(1, player.HighSpeedDuration, 2);
        Assert.Equal(1, player.PassCountdown, 2);
        Assert.Equal(1, scoring);
        Assert.Empty(_overs);

        World.Drive(32);

        Assert.Equal(over, _overs[0]);
        Assert.True(player.ScoreMileage > 0);
        player.Reset();
        Assert.Equal(0, player.ScoreMileage);
    }

    // Driving through a checkpoint resets the countdown, so the terminal is reached in time: Victory.
    [Fact]
    public void CheckpointResetsTheCountdownAndTheTerminalWins()
    {
        GamePlayer player = Play(PassModeTemplate.Cd_Cp_Tp, 50, 0, Pass(PassCfgInfo.PointType.CheckPoint, 100, 6), Pass(PassCfgInfo.PointType.TerminalPoint, 250, 0));
        AreaManager.Instance.StartPass(AreaManager.Instance.UsingBlocks[0].Roadway, 0);

        for (int i = 0; i < 300 && _overs.Count == 0; i++)
        {
            World.Drive(1);
        }

        Assert.Equal(GamePlayer.GameOverType.Victory, _overs[0]);
        Assert.InRange(player.PassMileage, 90f, 100f);
        Assert.InRange(player.PassCountdown, 0.5f, 1.5f);
    }

    // Running into a car ahead fails the run; a car catching up from behind is detected but ignored. Each contact
    // happens across the end of the first 200 m block, with the front car already on the next block.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CrashIntoACarAheadFailsAndACarBehindIsIgnored(bool ahead)
    {
        GamePlayer player = Play(PassModeTemplate.NCd_NCp_NTp, ahead ? 50 : 10, ahead ? 190 : 199, Pass(PassCfgInfo.PointType.NullPoint, 5000, 0));
        Car npc = Npc(ahead ? 199.9f : 190, 1, ahead ? 10 : 50);
        List<Car> hits = new List<Car>();
        player.GetComponent<Car>().ImpactCarEvent += car => hits.Add(car);

        World.Drive(90);

        Assert.Same(npc, Assert.Single(hits));
        if (ahead)
        {
            Assert.Equal(GamePlayer.GameOverType.Failed_ImpactCar, Assert.Single(_overs));
            Assert.Same(npc.ThisTransform, _causes[0]);
        }
        else
        {
            Assert.Empty(_overs);
        }
    }

    // Hitting anything else fails a run that has a terminal and finishes one that has none.
    [Theory]
    [InlineData(PassModeTemplate.NCd_NCp_Tp, GamePlayer.GameOverType.Failed_ImpactOther)]
    [InlineData(PassModeTemplate.NCd_NCp_NTp, GamePlayer.GameOverType.Finished)]
    public void ImpactOtherFailsOnlyWithATerminal(PassModeTemplate mode, GamePlayer.GameOverType over)
    {
        Play(mode, 50, 0, Pass(PassCfgInfo.PointType.NullPoint, 5000, 0));
        Transform wall = World.Child(AreaManager.Instance.UsingBlocks[0].transform, "Wall");
        wall.localPosition = new Vector3(0, 1, 60);
        wall.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 2, 1);

        World.Drive(60);

        Assert.Equal(over, Assert.Single(_overs));
        Assert.Same(wall, _causes[0]);
    }

    // Passing NPC cars in the adjacent lanes at combo speed counts each once as an overtake; the combo lapses after its duration.
    [Fact]
    public void PassingCarsInAdjacentLanesCountsOvertakesAndCombo()
    {
        GamePlayer player = Play(PassModeTemplate.NCd_NCp_NTp, 50, 0, Pass(PassCfgInfo.PointType.NullPoint, 5000, 0));
        player.ComboDuration = 1;
        Npc(60, 2, 10);
        Npc(80, 0, 10);
        List<string> overtakes = new List<string>();
        player.OvertakeEvent += (at, overtake, combo) => overtakes.Add(overtake + "/" + combo);

        World.Drive(75);

        Assert.Equal(new List<string> { "1/1", "2/2" }, overtakes);
        Assert.Equal(2, player.Combo);

        World.Drive(30);

        Assert.Equal(0, player.Combo);
        Assert.Equal(2, player.ComboMax);
        Assert.Equal(2, player.Overtake);
        Assert.Empty(_overs);
    }

    // Time spent paused is not charged to the countdown after Continue.
    [Fact]
    public void PauseIsNotChargedToTheCountdown()
    {
        GamePlayer player = Play(PassModeTemplate.Cd_Cp_Tp, 50, 0, Pass(PassCfgInfo.PointType.CheckPoint, 5000, 3));
        World.Drive(30);

        player.Pause();
        World.Drive(150);
        player.Continue();
        World.Drive(30);

        Assert.Equal(1, player.PassCountdown, 2);
        Assert.Empty(_overs);
    }
}
