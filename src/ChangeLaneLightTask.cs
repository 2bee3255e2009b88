using UnityEngine;
using System;

using Base;


/// <summary>
/// 保持转向灯亮（观察各方车辆情况）
/// </summary>
public class ChangeLaneLightTask : Base.Task
{
    private Action<AsyncResult> _callback;

    private AsyncResult _result = new AsyncResult();

    private Car _car;
    private bool _left = false;
    private float _time;

    public ChangeLaneLightTask(Car car, bool left, float time, Action<AsyncResult> callback, object state)
    {
        _callback = callback;
        _result.AsyncState = state;
        _car = car;
        _left = left;
        _time = time;
    }

    public override void Start()
    {
        base.Start();

        if (_left)
        {
            _car.EffectMgr.ToggleTurnLight(true, true);
        }
        else
        {
            _car.EffectMgr.ToggleTurnLight(false, true);
        }

        // The task passes itself as the state so the timer callback can reach this instance; a
        // task stopped before then is not completed.
        Base.Utility.WaitForTime(_time, (ar) =>
        {
            var task = (ChangeLaneLightTask)ar.AsyncState;
            if (task._start)
            {
                task.OnCompleted();
            }
        }, this);
    }

    /// <summary>
    /// Turns the light off if stopped early; the timer then does not call OnCompleted.
    /// </summary>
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

    public void OnCompleted()
    {
        if (_left)
        {
            _car.EffectMgr.ToggleTurnLight(true, false);
        }
        else
        {
            _car.EffectMgr.ToggleTurnLight(false, false);
        }

        // The callback is cleared after one call so it never runs twice.
        if (_callback != null)
        {
            _callback(_result);
            _callback = null;
        }

        Request.IsDone = true;
    }

}
