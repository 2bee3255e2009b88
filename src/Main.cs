/*
 * Unity entry point: Start boots Game.App, and Update drives its per-frame OnIdle.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
    public Main()
    {

    }

    private void Start()
    {
        Game.App.Init();
    }

    private void Update()
    {
        if (Game.App != null)
            Game.App.OnIdle();
    }
}
