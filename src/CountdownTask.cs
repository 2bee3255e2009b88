/*
 * Completes after a given time: Start schedules a timer with the task itself as state, and the
 * timer marks the request done and then calls the callback once.
 */
using System;

using Base;


public class CountdownTask : Base.Task
{
    private Action<AsyncResult> _callback;

    private AsyncResult _result = new AsyncResult();

    private float _time;


    public CountdownTask(float time, Action<AsyncResult> callback, object state)
    {
        _callback = callback;
        _result.AsyncState = state;
        _time = time;
    }

    public override void Start()
    {
        base.Start();

        Base.Utility.WaitForTime(_time, (ar) =>
        {
            var task = (CountdownTask)ar.AsyncState;
            task.OnCompleted();
        }, this);
    }

    public void OnCompleted()
    {
        // IsDone is set before the callback, so the callback already sees the task finished.
        Request.IsDone = true;

        if (_callback != null)
        {
            _callback(_result);
            _callback = null;
        }
    }
}
