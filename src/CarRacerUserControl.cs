/*
 * Turns the Vertical and Horizontal axes into the car's throttle, brake and steer every frame, and
 * asks the car for at most one lane change per push of the stick.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Player driving: Vertical gives throttle (up) and brake (down), Horizontal steers; pushing it
/// past the threshold changes lane once per push.
/// </summary>
public class CarRacerUserControl : CarControl
{
    private const float LaneChangeThreshold = 0.5f;

    /// <summary>
    /// Set when a push starts a lane change; cleared only once the stick returns within the
    /// threshold.
    /// </summary>
    private bool _laneChangeLatched;

    public CarRacerUserControl(Car car) : base(car)
    {
    }

    public override void Reset()
    {
        _car.CurInput.Front = 0;
        _car.CurInput.Back = 0;
        _car.CurInput.Steer = 0;
        _laneChangeLatched = false;
    }

    public override void Update()
    {
        float v = CrossPlatformInputManager.GetAxis("Vertical");
        float h = CrossPlatformInputManager.GetAxis("Horizontal");
        // Vertical is split in two: v = 0.6 gives Front 0.6 and Back 0, while v = -0.4 gives Front
        // 0 and Back 0.4.
        _car.CurInput.Front = Mathf.Max(v, 0);
        _car.CurInput.Back = Mathf.Max(-v, 0);
        _car.CurInput.Steer = h;

        if (Mathf.Abs(h) > LaneChangeThreshold)
        {
            // A push made while the car is still changing lanes does not set the latch, so if it
            // is still held when the change ends, it starts another change.
            if (!_laneChangeLatched && !_car.LaneChanging)
            {
                _laneChangeLatched = true;
                if (h < 0)
                {
                    _car.TurnLeftLane();
                }
                else
                {
                    _car.TurnRightLane();
                }
            }
        }
        else
        {
            _laneChangeLatched = false;
        }
    }
}
