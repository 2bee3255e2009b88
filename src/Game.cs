using System;

/// <summary>
/// The game's globals: the app state machine and the UI panel manager.
/// </summary>
public static class Game
{
    public static App App = new App();
    public static UIPanelManager UIPanelMgr;

    public static void Init(Action onCompleted)
    {
        UIPanelMgr = new UIPanelManager();
        UIPanelMgr.Init();
        if (onCompleted != null)
        {
            onCompleted();
        }
    }

    public static void OnIdle()
    {
        UIPanelMgr.OnIdle();
        CarManager.Instance.OnIdle();
        AreaManager.Instance.OnIdle();
    }
}
