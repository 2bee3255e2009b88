using System;
using System.Collections.Generic;
using UnityEngine;
using Base;

public class CreateCarResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }
    public int UID { get; set; }
}

public class CarAsyncRequest : AsyncRequest
{
    public int UID { get; set; }
}

/// <summary>
/// Makes, keeps and ticks every car. UIDs start at 1, so 0 can mean "no car".
/// </summary>
public class CarManager
{
    private static CarManager _instance;

    public static CarManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new CarManager();
            }
            return _instance;
        }
    }

    public static int CarLayer = LayerMask.NameToLayer("Car");
    public static int PlayerLayer = LayerMask.NameToLayer("Player");

    private int _lastUID;
    private List<Car> _cars = new List<Car>();

    /// <summary>
    /// Builds the car and its model at once (the model comes from Resources).
    /// </summary>
    public int CreateCar(CarSetting setting)
    {
        int uid = ++_lastUID;
        Car car = NewCar(uid, setting);
        _cars.Add(car);
        car.Init(uid, setting, car.transform);
        return uid;
    }

    /// <summary>
    /// Makes the car now and loads its model through the asset manager; the car reports through
    /// callback once the model is assembled.
    /// </summary>
    public CarAsyncRequest CreateCarAsync(CarSetting setting, Action<CreateCarResult> callback, object state)
    {
        int uid = ++_lastUID;
        Car car = NewCar(uid, setting);
        car.ThisTransform = car.transform;
        CarAsyncRequest request = car.InitAsync(uid, setting, callback, state);
        _cars.Add(car);
        Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.Normal, setting.AssetName, lor =>
        {
            Car owner = lor.AsyncState as Car;
            GameObject model = UnityEngine.Object.Instantiate(lor.Obj) as GameObject;
            model.name = model.name.Replace("(Clone)", string.Empty);
            model.transform.parent = owner.ThisTransform;
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            owner.OnCreate(model.transform);
        }, car);
        return request;
    }

    public Car GetCar(int uid)
    {
        for (int i = 0; i < _cars.Count; ++i)
        {
            if (_cars[i] != null && _cars[i].UID == uid)
            {
                return _cars[i];
            }
        }
        return null;
    }

    public void OnIdle()
    {
        // Destroyed cars are dropped; cars made during the loop are ticked too.
        for (int i = 0; i < _cars.Count; ++i)
        {
            if (_cars[i] == null)
            {
                _cars.RemoveAt(i--);
                continue;
            }
            _cars[i].OnIdle();
        }
    }

    private Car NewCar(int uid, CarSetting setting)
    {
        GameObject go = new GameObject("Car_" + uid);
        go.transform.parent = setting.IsPlayer ? Game.App.DP_Player : Game.App.DP_NPC;
        return go.AddComponent<Car>();
    }
}
