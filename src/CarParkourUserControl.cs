/// <summary>
/// Endless-run driving: always full throttle; Horizontal steers and changes lane as the racer's
/// control does.
/// </summary>
public class CarParkourUserControl : CarRacerUserControl
{
    public CarParkourUserControl(Car car) : base(car)
    {
    }

    public override void Update()
    {
        base.Update();
        _car.CurInput.Front = 1;
        _car.CurInput.Back = 0;
    }
}
