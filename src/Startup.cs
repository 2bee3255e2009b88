/*
 * Boots the app. Awake keeps this object across scene loads, stops the screen from sleeping, keeps
 * running in background and can cap the frame rate. Start calls Init, which hands Core.Init a
 * CoreSetting with the xLua script implementation and OnAppInit as the callback, while Update
 * forwards every frame to Core.Update. When OnAppInit runs, it registers the ad and purchase
 * providers and then starts either the Lua entry point or the C# Main component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Base;


public class Startup : MonoBehaviour
{
    public int FPSLimit = -1;
    public bool ExecuteLua = true;

    private void Awake()
    {
        GameObject.DontDestroyOnLoad(this);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        // An FPSLimit of zero or less, such as the default -1, leaves Unity's target frame rate
        // unchanged.
        if (FPSLimit > 0)
        {
            Application.targetFrameRate = FPSLimit;
        }
    }

    private void Start()
    {
        Init();
    }

    private void Update()
    {
        Core.Update();
    }

    private void OnGUI()
    {
    }


    private void Init()
    {
        CoreSetting coreSetting = new CoreSetting();
        coreSetting.RootObject = gameObject;
        coreSetting.ExecuteLua = ExecuteLua;
        coreSetting.ScriptMgrImpl = new XluaScriptImpl();
        Core.Init(coreSetting, OnAppInit);
    }

    private void OnAppInit()
    {
        InitIncome();

        // ExecuteLua picks the entry point. Main.lua has to be loaded by DoFile before its Main
        // function can be called.
        if (ExecuteLua)
        {
            Core.ScriptImpl.DoFile("Main.lua");
            Core.ScriptImpl.CallFunction("Main");
        }
        else
        {
            gameObject.AddComponent<Main>();
        }
    }

    private void InitIncome()
    {
        // TestADS is registered before the store table is read, and the AdMob and Unity Ads
        // providers are registered after the purchase provider.
        Core.ADSMgr.RegisterADS(new TestADS());

        // 初始化目录收据表
        StoreCfg.Init();
        //构造应用内支付sku
        List<string> mapSkuToIap = new List<string>();
        List<int> mapSkuToQuantity = new List<int>();
        List<int> storeIDs = StoreCfg.GetIDs();
        for (int i = 0; i < storeIDs.Count; i++)
        {
            IDictionary<int, object> dicData = StoreCfg.GetCfg(storeIDs[i]);
            // Each store row gives the SKU string and its quantity. Both lists are filled in the
            // same loop, so index i in each comes from the same row. A value of another type
            // throws InvalidCastException.
            mapSkuToIap.Add((string)dicData[(int)StoreCfg.Key.SkuID]);
            mapSkuToQuantity.Add((int)dicData[(int)StoreCfg.Key.Quantity]);
        }
        Core.IAPMgr.RegisterIAP(new TestIAP(), mapSkuToIap, mapSkuToQuantity);

        Core.ADSMgr.RegisterADS(new AdMobADS());
        Core.ADSMgr.RegisterADS(new UnityADS());
    }
}
