/*
 * Holds one shared instance of each manager and drives them from a single Update in a fixed order:
 * timers, asset loads, ads, then purchases. Init stores the setting. When Lua execution is on it
 * hands completion to the script backend; otherwise onCompleted runs at once.
 */
using System;
using UnityEngine;

namespace Base
{
    public class CoreSetting
    {
        public GameObject RootObject;
        public bool ExecuteLua;
        public ScriptImpl ScriptMgrImpl;
    }

    /// <summary>
    /// The framework's managers. Update must be called once per frame (Startup does it).
    /// </summary>
    public static class Core
    {
        public static ADSManager ADSMgr { get; } = new ADSManager();
        public static IAPManager IAPMgr { get; } = new IAPManager();
        public static AssetManager AssetMgr { get; } = new AssetManager();
        public static PoolManager PoolMgr { get; } = new PoolManager();
        public static ScriptImpl ScriptImpl { get; private set; }

        private static CoreSetting _setting;

        public static void Init(CoreSetting setting, Action onCompleted)
        {
            _setting = setting;
            if (_setting.ExecuteLua)
            {
                // ScriptImpl is assigned only in this branch, so it stays null when ExecuteLua is
                // off.
                ScriptImpl = _setting.ScriptMgrImpl;
                ScriptImpl.Init(onCompleted);
            }
            else if (onCompleted != null)
            {
                onCompleted();
            }
        }

        public static void Update()
        {
            Utility.UpdateTimers();
            AssetMgr.Update();
            ADSMgr.Update();
            IAPMgr.Update();
        }
    }
}
