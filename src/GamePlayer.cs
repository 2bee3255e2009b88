/*
 * Tracks one car's run: score, distance, time, speed-band events, near-pass combos and the
 * checkpoint countdown that can end the game. Start finds the Car on the same object and
 * subscribes to its impact events. Init then scales the speed thresholds by the car's top speed,
 * and Play fixes the baseline mileage and time and starts the per-frame updates. Each Update,
 * while started, ticks the countdown, recomputes mileage and duration, raises start and end events
 * as speed crosses each threshold, scans both sides for passing cars and decays the combo.
 */
using UnityEngine;
using System.Collections.Generic;
using Base;

public class GamePlayer : MonoBehaviour
{
    /// <summary>
    /// Outcome passed with GameOverEvent: Victory at the terminal point, Failed_PassCountdown when
    /// time runs out and there are checkpoints or a terminal, crash failures on impacts, and
    /// Finished in the remaining cases.
    /// </summary>
    public enum GameOverType
    {
        Victory, // 胜利
        Failed_PassCountdown, // 倒计时
        Failed_ImpactCar, // 车辆碰撞
        Failed_ImpactOther, // 其他碰撞
        Finished, // 完成
    }

    public event System.Action<GameOverType, Transform> GameOverEvent;
    public event System.Action ScoreMileageStartEvent;
    public event System.Action ScoreMileageEndEvent;
    public event System.Action HighSpeedStartEvent;
    public event System.Action HighSpeedEndEvent;
    public event System.Action ReverseStartEvent;
    public event System.Action ReverseEndEvent;
    public event System.Action<Vector3, int, int> OvertakeEvent;
    public bool ShowDebugInfo = false;

    /// <summary>
    /// Seconds a combo survives without a new near pass; AddNearBy resets ComboDeltaTime to this
    /// value.
    /// </summary>
    public float ComboDuration = 10;
    /// <summary>
    /// These four start as fractions of top speed, and Init multiplies each by the car's TopSpeed:
    /// with top speed 50, ScoreSpeedMin 0.6 becomes 30. Each further Init call multiplies them
    /// again.
    /// </summary>
    public float ScoreSpeedMin = 0.6f;
    public float HighSpeedMin = 0.8f;
    public float ReverseSpeedMin = 0.6f;
    public float ComboSpeedMin = 0.8f;

    /// <summary>
    /// Score earned per unit of distance driven at or above ScoreSpeedMin. ComboScoreRatio is added
    /// once per near pass after truncation to int.
    /// </summary>
    public float MileageScoreRatio = 0.1f;
    public float ComboScoreRatio = 1;

    /// <summary>
    /// 分数
    /// </summary>
    public float Score;

    public float Mileage;
    public float Duration;

    /// <summary>
    /// Distance driven at or above ScoreSpeedMin, whereas Mileage counts all distance since Play.
    /// </summary>
    public float ScoreMileage;
    public float HighSpeedDuration;
    public float ReverseDuration;

    public int Overtake;
    public int Combo;
    /// <summary>
    /// Seconds left before the combo resets; CheckCombo counts it down every frame.
    /// </summary>
    public float ComboDeltaTime;
    public int ComboMax;

    /// <summary>
    /// Index into the pass config list; Play reads that entry's CountDown for the first countdown.
    /// </summary>
    public int PassID;
    public float PassCountdown;
    /// <summary>
    /// Mileage at the last checkpoint reached.
    /// </summary>
    public float PassMileage;

    private Car _car;

    /// <summary>
    /// The car's odometer and clock at Play, subtracted so that Mileage and Duration start at zero
    /// for the run.
    /// </summary>
    private float _runMileageStart;
    private float _runElapsedTimeStart;
    /// <summary>
    /// Edge flags, so each start and end event fires once per crossing of its threshold rather than
    /// every frame.
    /// </summary>
    private bool _scoreMileageStart;
    private bool _highSpeedStart;
    private bool _reverseStart;

    private bool _started = false;

    private PassModeTemplate _passMode;

    private List<PassCfgInfo> _passCfgInfoList;

    /// <summary>
    /// Wall-clock time of the last countdown tick. Real time is used, so the countdown ignores
    /// Time.timeScale.
    /// </summary>
    private float _lastRealtimeSinceStartup;

    /// <summary>
    /// Hash codes of cars already counted on each side. Only Reset clears them, so each car scores
    /// at most once per side per run.
    /// </summary>
    private List<int> _leftHashCodes = new List<int>();
    private List<int> _rightHashCodes = new List<int>();

    /// <summary>
    /// Reads _car, which Start sets, so this must run after this component's Start.
    /// </summary>
    public void Init(PassModeTemplate passMode, List<PassCfgInfo> passCfgInfoList)
    {
        _passMode = passMode;
        _passCfgInfoList = passCfgInfoList;

        PassID = 0;
        _started = false;

        ScoreSpeedMin *= _car.Setting.Attribute.TopSpeed;
        HighSpeedMin *= _car.Setting.Attribute.TopSpeed;
        ReverseSpeedMin *= _car.Setting.Attribute.TopSpeed;
        ComboSpeedMin *= _car.Setting.Attribute.TopSpeed;
    }

    public void Reset()
    {
        Score = 0;
        Mileage = 0;
        Duration = 0;
        ScoreMileage = 0;
        Overtake = 0;
        Combo = 0;
        ComboDeltaTime = 0;
        ComboMax = 0;
        HighSpeedDuration = 0;
        ReverseDuration = 0;
        PassID = 0;
        PassCountdown = 0;
        PassMileage = 0;
        _runMileageStart = 0;
        _runElapsedTimeStart = 0;
        _scoreMileageStart = false;
        _highSpeedStart = false;
        _reverseStart = false;
        _leftHashCodes.Clear();
        _rightHashCodes.Clear();
        _started = false;
    }

    /// <summary>
    /// Throws if the pass config list is empty, because entry 0 is read.
    /// </summary>
    public void Play()
    {
        _runMileageStart = _car.CurStatus.RunMileage;
        _runElapsedTimeStart = _car.CurStatus.RunElapsedTime;

        PassID = 0;
        PassCountdown = _passCfgInfoList[PassID].CountDown;

        _lastRealtimeSinceStartup = Time.realtimeSinceStartup;

        _started = true;
    }

    public void Pause()
    {
        _started = false;
    }

    /// <summary>
    /// Baselines are left alone, so Mileage and Duration keep counting from Play.
    /// </summary>
    public void Continue()
    {
        _lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        _started = true;
    }

    /// <summary>
    /// Reset runs before _car is looked up. The Car must be on the same GameObject, or the
    /// subscriptions below throw.
    /// </summary>
    private void Start()
    {
        Reset();
        _car = transform.GetComponent<Car>();

        _car.ImpactPassPointEvent += OnImpactPassPoint;
        _car.ImpactCarEvent += OnImpactCar;
        _car.ImpactOtherEvent += OnImpactOther;
    }

    /// <summary>
    /// Removes the same handlers, so the car keeps no references to this destroyed player.
    /// </summary>
    private void OnDestroy()
    {
        _car.ImpactPassPointEvent -= OnImpactPassPoint;
        _car.ImpactCarEvent -= OnImpactCar;
        _car.ImpactOtherEvent -= OnImpactOther;
    }

    private void Update()
    {
        if (!_started)
            return;

        if (AreaManager.Instance.HasCountdown)
        {
            // Paused time is not subtracted from the countdown, because Play and Continue reset the
            // clock.
            float deltaTime = Time.realtimeSinceStartup - _lastRealtimeSinceStartup;
            _lastRealtimeSinceStartup = Time.realtimeSinceStartup;
            PassCountdown -= deltaTime;
            if (PassCountdown <= 0)
            {
                if (GameOverEvent != null)
                {
                    // A countdown with neither checkpoints nor a terminal ends the run as Finished.
                    if (AreaManager.Instance.HasTerminalPoint || AreaManager.Instance.HasCheckPoint)
                        GameOverEvent(GameOverType.Failed_PassCountdown, null);
                    else
                        GameOverEvent(GameOverType.Finished, null);
                }
            }
        }

        // Both come from the car's running totals minus the Play baseline, so distance the car
        // covers while paused is included once updates resume.
        Mileage = _car.CurStatus.RunMileage - _runMileageStart;
        Duration = _car.CurStatus.RunElapsedTime - _runElapsedTimeStart;

        if (_car.CurStatus.Speed >= ScoreSpeedMin)
        {
            // Example: speed 20 and a 0.02 s frame add 0.4 to ScoreMileage and, at ratio 0.1, 0.04
            // to Score.
            ScoreMileage += _car.CurStatus.Speed * Time.deltaTime;
            Score += _car.CurStatus.Speed * Time.deltaTime * MileageScoreRatio;
            if (!_scoreMileageStart)
            {
                _scoreMileageStart = true;
                if (ScoreMileageStartEvent != null)
                {
                    ScoreMileageStartEvent();
                }
            }
        }
        else
        {
            if (_scoreMileageStart)
            {
                _scoreMileageStart = false;
                if (ScoreMileageEndEvent != null)
                {
                    ScoreMileageEndEvent();
                }
            }
        }

        if (_car.CurStatus.Speed >= HighSpeedMin)
        {
            HighSpeedDuration += Time.deltaTime;
            if (!_highSpeedStart)
            {
                _highSpeedStart = true;
                if (HighSpeedStartEvent != null)
                {
                    HighSpeedStartEvent();
                }
            }
        }
        else
        {
            if (_highSpeedStart)
            {
                _highSpeedStart = false;
                if (HighSpeedEndEvent != null)
                {
                    HighSpeedEndEvent();
                }
            }
        }

        // Reverse time is tracked only in two-way areas; a lane index above 1 at or above
        // ReverseSpeedMin counts as reverse.
        if (AreaManager.Instance.TwoWay)
        {
            if (_car.CurStatus.Speed >= ReverseSpeedMin && _car.CurStatus.RoadwayLaneIndex > 1)
            {
                ReverseDuration += Time.deltaTime;
                if (!_reverseStart)
                {
                    _reverseStart = true;
                    if (ReverseStartEvent != null)
                    {
                        ReverseStartEvent();
                    }
                }
            }
            else
            {
                if (_reverseStart)
                {
                    _reverseStart = false;
                    if (ReverseEndEvent != null)
                    {
                        ReverseEndEvent();
                    }
                }
            }
        }

        // Near passes are looked for only at or above ComboSpeedMin, but the combo timer decays
        // every frame.
        if (_car.CurStatus.Speed >= ComboSpeedMin)
            CheckNearBy();

        CheckCombo();
    }

    /// <summary>
    /// NullPoint does nothing. CheckPoint restarts the countdown from that point's CountDown and
    /// records the mileage. TerminalPoint is a win.
    /// </summary>
    private void OnImpactPassPoint(PassCfgInfo passCfgInfo)
    {
        switch (passCfgInfo.Type)
        {
            case PassCfgInfo.PointType.NullPoint:
                break;
            case PassCfgInfo.PointType.CheckPoint:
                PassCountdown = passCfgInfo.CountDown;
                PassMileage = Mileage;
                break;
            case PassCfgInfo.PointType.TerminalPoint:
                if (GameOverEvent != null)
                    GameOverEvent(GameOverType.Victory, null);
                break;
        }
    }

    private void OnImpactCar(Car car)
    {
        // A car going the same way that is behind the player, along the player's heading, does not
        // end the game.
        if (car.Reverse == _car.Reverse && Vector3.Dot(car.ThisTransform.position - _car.ThisTransform.position, _car.ThisTransform.forward) < 0)
            return;
        _car.AudioMgr.PlayAudioCrash();
        if (GameOverEvent != null)
            GameOverEvent(GameOverType.Failed_ImpactCar, car.ThisTransform);
    }

    /// <summary>
    /// Hitting anything other than a car is a failure when the area has a terminal point; otherwise
    /// it ends the run as Finished.
    /// </summary>
    private void OnImpactOther(Transform other)
    {
        _car.AudioMgr.PlayAudioCrash();
        if (GameOverEvent != null)
        {
            if (AreaManager.Instance.HasTerminalPoint)
                GameOverEvent(GameOverType.Failed_ImpactOther, other);
            else
                GameOverEvent(GameOverType.Finished, other);
        }
    }

    /// <summary>
    /// Last hit point on each side, kept only for OnDrawGizmos.
    /// </summary>
    Vector3 leftHitPos = Vector3.zero;
    Vector3 rightHitPos = Vector3.zero;
    /// <summary>
    /// Casts a region to each side of the car, using the player variant when the car is the player,
    /// and counts each newly seen object on the car layer as a near pass.
    /// </summary>
    private void CheckNearBy()
    {
        DynamicObject.CastRegion region_left;
        DynamicObject.CastRegion region_right;

        if (_car.IsPlayer)
        {
            _car.CalcPlayerRegionX(-0.9f, out region_left, 0.2f);
            _car.CalcPlayerRegionX(0.9f, out region_right, 0.2f);
        }
        else
        {
            _car.CalcRegionX(-0.9f, out region_left, 0.2f);
            _car.CalcRegionX(0.9f, out region_right, 0.2f);
        }

        // Left
        List<RaycastHit> hits_left = _car.DetectRegion(region_left, DynamicObject.PhysicsCastLayerNames);
        for (int i = 0; i < hits_left.Count; i++)
        {
            GameObject go = hits_left[i].transform.gameObject;
            if (go.layer == CarManager.CarLayer)
            {
                // Keyed by the GameObject's hash code, so a car hit by several rays, or over many
                // frames, counts once.
                int hashCode = go.GetHashCode();
                if (!_leftHashCodes.Contains(hashCode))
                {
                    _leftHashCodes.Add(hashCode);
                    leftHitPos = hits_left[i].point;
                    AddNearBy(leftHitPos);
                }
            }
        }

        // Right
        List<RaycastHit> hits_right = _car.DetectRegion(region_right, DynamicObject.PhysicsCastLayerNames);
        for (int i = 0; i < hits_right.Count; i++)
        {
            GameObject go = hits_right[i].transform.gameObject;
            if (go.layer == CarManager.CarLayer)
            {
                int hashCode = go.GetHashCode();
                if (!_rightHashCodes.Contains(hashCode))
                {
                    _rightHashCodes.Add(hashCode);
                    rightHitPos = hits_right[i].point;
                    AddNearBy(rightHitPos);
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(leftHitPos, 0.3f);
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(rightHitPos, 0.3f);
    }

    /// <summary>
    /// Example: with ComboDuration 10 and no new pass for 10 s, ComboDeltaTime reaches 0, ComboMax
    /// keeps the larger of itself and Combo, and Combo returns to 0.
    /// </summary>
    private void CheckCombo()
    {
        ComboDeltaTime -= Time.deltaTime;
        if (ComboDeltaTime <= 0)
        {
            if (ComboMax < Combo)
                ComboMax = Combo;
            Combo = 0;
        }
    }

    /// <summary>
    /// Each near pass adds to Overtake and Combo, restarts the combo window and adds the truncated
    /// ComboScoreRatio to Score, which is 1 for the default 1.0.
    /// </summary>
    private void AddNearBy(Vector3 hitPosition)
    {
        Overtake++;
        Combo++;
        ComboDeltaTime = ComboDuration;
        Score += (int)ComboScoreRatio;
        if (OvertakeEvent != null)
            OvertakeEvent(hitPosition, Overtake, Combo);
    }
}
