/*
 * Creates a car synchronously from Setting in Start, marks the request done with full progress,
 * then reports the new car's UID through CarCreatedEvent; Update copies load progress only while
 * the request is not done.
 */
using UnityEngine;
using System;

using Base;

internal class CreateCarTask : Base.Task
{
    public System.Action<int> CarCreatedEvent;

    public CarSetting Setting;
    public CarAsyncRequest _loadAsyncRequest;

    public override void Start()
    {
        base.Start();

        int carUID = CarManager.Instance.CreateCar(Setting);
        Request.Progress = 1;
        Request.IsDone = true;

        if (CarCreatedEvent != null)
        {
            CarCreatedEvent(carUID);
        }
    }

    public override void Update()
    {
        if (!_start)
            return;

        if (_loadAsyncRequest != null && !Request.IsDone)
        {
            Request.Progress = _loadAsyncRequest.Progress;
        }
    }
}
