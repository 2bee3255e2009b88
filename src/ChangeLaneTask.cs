/*
 * Signals and performs a lane change for a car, finishing once the car reports it is no longer
 * changing lanes. Start turns on the turn light for the chosen side and starts the change. Update
 * then polls the car each frame; when the change is over it turns the light off, calls the
 * callback once and marks the request done. Stop turns the light off.
 */
using UnityEngine;
using System;

using Base;


public class ChangeLaneTask : Base.Task
{
    private Action<AsyncResult> _callback;

    private AsyncResult _result = new AsyncResult();

    private Car _car;
    private bool _left = false;

    public ChangeLaneTask(Car car, bool left, Action<AsyncResult> callback, object state)
    {
        _callback = callback;
        _result.AsyncState = state;
        _car = car;
        _left = left;
    }

    public override void Start()
    {
        base.Start();

        if (_left)
        {
            _car.EffectMgr.ToggleTurnLight(true, true);
            _car.TurnLeftLane();
        }
        else
        {
            _car.EffectMgr.ToggleTurnLight(false, true);
            _car.TurnRightLane();
        }
    }

    public override void Update()
    {
        if (!_start)
            return;

        // If the car is not changing lanes on the first update after Start, the task completes at
        // once.
        if (!_car.LaneChanging)
        {
            if (_left)
            {
                _car.EffectMgr.ToggleTurnLight(true, false);
            }
            else
            {
                _car.EffectMgr.ToggleTurnLight(false, false);
            }

            if (_callback != null)
            {
                _callback(_result);
                _callback = null;
            }

            Request.IsDone = true;
        }
    }

    public override void Stop()
    {
        base.Stop();

        if (_left)
        {
            _car.EffectMgr.ToggleTurnLight(true, false);
        }
        else
        {
            _car.EffectMgr.ToggleTurnLight(false, false);
        }
    }
}
