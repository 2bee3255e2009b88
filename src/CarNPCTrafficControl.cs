/// <summary>
/// Traffic: speeds up to its top speed and keeps its lane.
/// </summary>
public class CarNPCTrafficControl : CarControl
{
    public CarNPCTrafficControl(Car car) : base(car)
    {
    }

    public override void Reset()
    {
        _car.CurInput.Front = 0;
        _car.CurInput.Back = 0;
        _car.CurInput.Steer = 0;
    }

    public override void Update()
    {
        _car.CurInput.Front = _car.CurStatus.Speed < _car.CurAttribute.SpeedMax ? 1 : 0;
        _car.CurInput.Back = 0;
        _car.CurInput.Steer = 0;
    }
}
