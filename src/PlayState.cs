/*
 * Entering loads the Scene/Area/GameLevel scene asynchronously and, once it finishes, creates a
 * user-controlled player car from a fixed setting; both completions only log. Exit and OnIdle do
 * nothing, so nothing is torn down when leaving this state.
 */
using UnityEngine;
using Base;

public class PlayState : Base.State
{
    public static int ID = 652280885;
    private string sceneAssetName = "GameLevel";

    public PlayState() : base(ID)
    {
    }

    public override void Enter()
    {
        Base.Core.AssetMgr.LoadSceneAsync("Scene/Area/" + sceneAssetName, false, (LoadSceneResult sceneResult) =>
        {
            Debug.Log("LoadSceneAsync oncompleted");

            CarSetting setting = new CarSetting();
            setting.AssetName = "Car/Player/Car_1";
            setting.Attribute.Mass = 1500f;
            setting.Attribute.TopSpeed = 30f;
            setting.Attribute.Handling = 10f;
            setting.ControlType = CarSetting.CarControlType.UserRacer;
            CarManager.Instance.CreateCarAsync(setting, (CreateCarResult carResult) =>
            {
                Debug.Log("Completed!");
            }, null);

        }, null);


    }

    public override void Exit()
    {
    }

    public override void OnIdle()
    {
    }
}
