/*
 * Base controller that holds its Car and offers empty virtual Reset and Update hooks.
 */
using UnityEngine;

// 车辆控制器基类

public class CarControl
{
    protected Car _car;

    public CarControl(Car car)
    {
        _car = car;
    }

    public virtual void Reset()
    {

    }

    public virtual void Update()
    {

    }
}
