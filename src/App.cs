/*
 * Holds global tuning values in Setting and boots the game through App, a state machine. Init
 * binds scene objects under Startup and initializes the framework. Then, in the Game.Init
 * callback, it loads configs, registers the data models, reads or creates the saved archives, and
 * registers the menu and play states before entering the menu. Each frame, OnIdle forwards to the
 * current state and to Game, then may lower graphics quality when the frame rate stays low. Pay
 * settles a price from the player's balance or, failing that, through an in-app purchase, and
 * reports the outcome through one callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections.Generic;


/// <summary>
/// Static, non-readonly fields, so any code can read or overwrite these tuning values at runtime.
/// </summary>
public static class Setting
{
    public static int RebirthPayType = 0;
    public static int ExtraRewardType = 0;

    public static int ADS_Interstitial_ID = 0;
    public static int ADS_RewardedVideo_ID = 0;
    public static int ADS_RewardedVideo1_ID = 0;

    public static int IAP_ID = 0;

    public static float NPCZoneSpawnDistanceMin = 240f;
    public static float NPCZoneSpawnDistanceMax = 300f;
    public static float NPCZoneAfterPlayerDistance = 40f;
    public static float NPCSpeedMax = 16.667f;
    public static float NPCSpeedMin = 11.111f;
    public static float NPCReverseRatio = 0.5f;

    public static float PlayerInitSpeed = 9.7222f;
    public static float PlayerInitMileage = 50f;
    public static int DefaultMode = 2;

    public static float ComboDuration = 6f;
    public static float DieDuration = 0.5f;
    public static float InvincibleDuration = 3f;

    public static float RebirthPassCountdownAdd = 10f;
    public static float OverDlgCountdown = 3f;

    public static int RebirthPayCount = 500;
    public static int ExtraRewardCount = 100;
}

public class App : Base.StateMachine
{
    public string GameModePrefix = "GameMode";

    public Transform TfStartup;
    public Transform DP_Player;
    public Transform DP_NPC;
    public Camera CpUICamera;
    public Transform TfCanvas;
    public AudioList GobalAudioList;
    public Base.Stats CpStats;

    /// <summary>
    /// Resolved from the framework model in InitArchive. Pay and AutoGraphicsQuality dereference
    /// them, so both need Init's callback to have run first.
    /// </summary>
    private PlayerData playerData;
    private LocalData localData;
    private CarData carData;

    /// <summary>
    /// Low-FPS step-down: LowFPSDeltaTime is a countdown in seconds. It starts at 2, falls while
    /// FPS is under LowFPS, and is reset to LowFPSCD whenever FPS recovers or a step fires.
    /// </summary>
    private int LowFPS = 25;
    private float LowFPSCD = 5f;
    private float LowFPSDeltaTime = 2f;

    private int HighFPS = 45;
    private float HighFPSCD = 10f;
    private float HighFPSDeltaTime = 10f;

    /// <summary>
    /// Gate for AutoGraphicsQuality. MenuState sets it once its loading tasks finish and clears it
    /// on Exit, so quality is not lowered while the menu is loading.
    /// </summary>
    public static bool StartAutoGraphicsQuality=false;

    /// <summary>
    /// Thin wrappers over Base.Utility. InitArchive treats a null LoadArchive result as no saved
    /// data.
    /// </summary>
    public static T LoadArchive<T>(string key)
    {
        return Base.Utility.LoadData<T>(key);
    }

    public static void SaveArchive<T>(string key, T instance)
    {
        Base.Utility.SaveData<T>(key, instance);
    }

    public static byte[] Serialize<T>(T instance)
    {
        return Base.Utility.Serialize(instance);
    }

    public static T UnSerialize<T>(byte[] bytes)
    {
        return Base.Utility.UnSerialize<T>(bytes);
    }

    /// <summary>
    /// Lowers quality one level at a time. This happens only with auto graphics on and the current
    /// level above Low and within StartQuality..EndQuality. Example: at 20 FPS with 0.05 s frames
    /// and the countdown still at 2 s, it runs out after 40 frames. Quality then drops one level
    /// and the countdown resets to 5 s, so the next drop needs 5 more seconds of uninterrupted low
    /// FPS.
    /// </summary>
    public void AutoGraphicsQuality()
    {
        if (!StartAutoGraphicsQuality)
            return;

        if (localData.Archive.GraphicsAuto)
        {
            if ((CpStats != null) && (localData.Archive.GraphicsQuality >= (int)LocalData.GraphicsQuality.StartQuality)
                      && (localData.Archive.GraphicsQuality <= (int)LocalData.GraphicsQuality.EndQuality)
                      && (localData.Archive.GraphicsQuality > (int)LocalData.GraphicsQuality.Low))
            {
                // Any single frame at or above LowFPS restarts the full countdown, so only a
                // continuous low-FPS stretch triggers a drop.
                if (CpStats.FPS < LowFPS)
                {
                    LowFPSDeltaTime -= Time.deltaTime;
                }
                else
                {
                    LowFPSDeltaTime = LowFPSCD;
                }

                if (LowFPSDeltaTime < 0f)
                {
                    localData.Archive.GraphicsQuality -= 1;
                    localData.RefreshGraphics(localData.Archive.GraphicsQuality, localData.Archive.GraphicsAuto);
                    OnRefreshGraphic();
                    Debug.LogFormat("[App:AutoGraphicsQuality] GraphicsQuality Down : {0}", localData.Archive.GraphicsQuality);
                    LowFPSDeltaTime = LowFPSCD;
                }
            }
        }
    }


    #region Pay

    /// <summary>
    /// Pay's arguments are kept in fields, and the purchase callback reads them when it fires, not
    /// when Pay was called. A later Pay call made before a purchase completes replaces what that
    /// callback reports.
    /// </summary>
    private int _currencyType;
    private int _currencyCount;
    private Action<bool, int, int> _onCompleted;
    public void Pay(int currencyType, int currencyCount, Action<bool, int, int> onCompleted)
    {
        _currencyType = currencyType;
        _currencyCount = currencyCount;
        _onCompleted = onCompleted;

        if(_currencyType== (int)PlayerArchive.CurrencyType.Free)
        {
            return;
        }

        // CheckCurrency also returns the current balance in hasMoney, which is passed to StoreCfg
        // to choose a store item.
        int hasMoney = 0;
        //检查是否有钱
        bool result = playerData.CheckCurrency(currencyType, currencyCount,out hasMoney);
        // Enough currency: success is reported at once and no purchase is started.
        if (result)
        {
            if (_onCompleted != null)
            {
                _onCompleted(true, _currencyType, _currencyCount);
            }
        }
        else
        {
            int needMoney;
            //获取商店ID----sku
            string skuID = StoreCfg.GetSkuIDWithStoreCount(_currencyType, hasMoney,out needMoney);
            // No SKU came back, so failure is reported without contacting the store.
            if (skuID == string.Empty)
            {
                if (_onCompleted != null)
                {
                    _onCompleted(false, _currencyType, _currencyCount);
                }
                return;
            }

            // A purchase result code of 0 counts as success. The callback receives the requested
            // type and count, not the purchased SKU.
            Base.Core.IAPMgr.Purchase(TestIAP.ID, skuID, (code, purchasedSkuID) =>
            {
                if (_onCompleted != null)
                {
                    _onCompleted(code == 0, _currencyType, _currencyCount);
                }
            });
        }
    }

    #endregion Pay

    /// <summary>
    /// Order inside the Game.Init callback matters. Configs and models come before InitArchive,
    /// which reads CarCfg and fetches the models just registered. States come last because entering
    /// MenuState reads the player's archive.
    /// </summary>
    public void Init()
    {
        // GameObject.Find returns null when no active Startup object exists, and .transform then
        // throws, so Init needs that object in the loaded scene.
        TfStartup = GameObject.Find("Startup").transform;
        DP_Player = TfStartup.Find("DP_Player");
        DP_NPC = TfStartup.Find("DP_Area/Root/DP_NPC");
        CpUICamera = TfStartup.Find("GUIRoot/UICamera").GetComponent<Camera>();
        TfCanvas = TfStartup.Find("GUIRoot/Canvas");
        GobalAudioList = TfStartup.GetComponent<AudioList>();
        CpStats = TfStartup.GetComponent<Base.Stats>();

        //初始化框架
        Base.Framework.Init();

        //初始化游戏
        Game.Init(() =>
        {
            //初始化配置
            InitCfg();

            //初始化Model
            InitModel();

            //初始化控制器
            InitController();

            //初始化存档
            InitArchive();

            //初始化视图
            InitView();

            //初始化状态
            InitState();

            if (playerData == null)
                playerData = (PlayerData)Base.Framework.Model.GetData(PlayerData.ID);

            if (carData == null)
                carData = (CarData)Base.Framework.Model.GetData(CarData.ID);

            if (localData == null)
                localData = (LocalData)Base.Framework.Model.GetData(LocalData.ID);

        });
    }

    /// <summary>
    /// Called every frame from Main.Update: the current state first, then Game, then the
    /// auto-quality check.
    /// </summary>
    public override void OnIdle()
    {
        if (CurState != null)
            CurState.OnIdle();

        Game.OnIdle();
        AutoGraphicsQuality();
    }

    public void OnGUI()
    {

    }

    private void InitCfg()
    {
        LocalizationCfg.Init();
        CarCfg.Init();
        DailyRewardCfg.Init();

        VideoRewardCfg.Init();

    }
    /// <summary>
    /// Registers one instance per data model. InitArchive and the states fetch them back by ID
    /// through Base.Framework.Model.GetData.
    /// </summary>
    private void InitModel()
    {
        Base.Framework.Model.RegisterData(new LocalData());
        Base.Framework.Model.RegisterData(new ProgressData());
        Base.Framework.Model.RegisterData(new PlayerData());
        Base.Framework.Model.RegisterData(new CarData());
    }

    private void InitView()
    {
    }

    private void InitController()
    {
    }

    private void InitArchive()
    {
        if (playerData == null)
            playerData = (PlayerData)Base.Framework.Model.GetData(PlayerData.ID);

        if (localData == null)
            localData = (LocalData)Base.Framework.Model.GetData(LocalData.ID);

        if (carData == null)
            carData = (CarData)Base.Framework.Model.GetData(CarData.ID);

        // load playerData
        playerData.SaveKey = playerData.SaveKey + playerData.Nickname;
        // The save key includes the nickname, so each nickname gets its own saved player archive.
        playerData.Archive = LoadArchive<PlayerArchive>(playerData.SaveKey);


        //如果没有登陆过游戏
        if (playerData.Archive == null)
        {
            // First launch: the new archive gets the Common1 car with its first paint color owned
            // and the others not. Example: a config with 4 paint colors gives PaintColorHads [1,
            // 0, 0, 0].
            playerData.Archive = new PlayerArchive();

            List<int> carIDs = CarCfg.GetAssetIDs();
            IDictionary<int, object> carIDCfg = CarCfg.GetCfg(carIDs[(int)CarCfg.CarType.Common1]);

            CarArchive archive = new CarArchive();
            archive.AssetID = carIDs[(int)CarCfg.CarType.Common1];
            archive.PaintColorHads.Add(1);

            List<Color> paintColors = (List<Color>)carIDCfg[(int)CarCfg.Key.PaintColor];
            for (int i = 1; i < paintColors.Count; i++)
            {
                archive.PaintColorHads.Add(0);
            }

            playerData.RefreshCar(archive);
        }

        if (carData.Archive == null)
        {
            playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out carData.Archive);
        }

        // load localData
        localData.Archive = LoadArchive<LocalArchive>(localData.SaveKey);

        if (localData.Archive == null)
        {
            localData.Archive = new LocalArchive(); 
        }

        LocalizationCfg.CurrentLanguage = localData.Archive.Language;

        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            // The default resolution is the screen size capped at 1080x1920 in portrait or
            // 1920x1080 in landscape. Example: a 2560x1440 landscape screen gives 1920x1080.
            LocalData.Resolution.QualityDefault.Width = Screen.width;
            if (LocalData.Resolution.QualityDefault.Width > 1080)
            {
                LocalData.Resolution.QualityDefault.Width = 1080;
            }
            LocalData.Resolution.QualityDefault.Height = Screen.height;
            if (LocalData.Resolution.QualityDefault.Height > 1920)
            {
                LocalData.Resolution.QualityDefault.Height = 1920;
            }
        }
        else
        {
            LocalData.Resolution.QualityDefault.Width = Screen.width;
            if (LocalData.Resolution.QualityDefault.Width > 1920)
            {
                LocalData.Resolution.QualityDefault.Width = 1920;
            }
            LocalData.Resolution.QualityDefault.Height = Screen.height;
            if (LocalData.Resolution.QualityDefault.Height > 1080)
            {
                LocalData.Resolution.QualityDefault.Height = 1080;
            }
        }

        if (Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
        {
            // The long side over the short one, for example 1920/1080 gives 1.78.
            LocalData.Resolution.QualityDefault.Ratio = (float)Screen.height / Screen.width;
        }
        else
        {
            // Ratio uses the uncapped screen size: 2560x1440 gives 1.78 even though Width and
            // Height were capped.
            LocalData.Resolution.QualityDefault.Ratio = (float)Screen.width / Screen.height;
        }

        // QualityDefault is filled before the language and graphics settings are applied.
        localData.RefreshLanguage(localData.Archive.Language);
        localData.RefreshGraphics(localData.Archive.GraphicsQuality, localData.Archive.GraphicsAuto);


        // Banner and interstitial requests follow the archive's HasAds flag, while rewarded videos
        // are requested either way. The banner takes the capped default width.
        if (playerData.Archive.HasAds)
        {
            //Banner广告的显示控制
            Base.Core.ADSMgr.BannerPos = Base.ADSManager.BannerAdPosition.BottomCenter;
            Base.Core.ADSMgr.BannerWidth = LocalData.Resolution.QualityDefault.Width;
            Base.Core.ADSMgr.BannerHeight = 40;

            Base.Core.ADSMgr.RequestBannerOn = true;
            Base.Core.ADSMgr.RequestInterstitialOn = true;
        }
        else
        {
            Base.Core.ADSMgr.RequestBannerOn = false;
            Base.Core.ADSMgr.RequestInterstitialOn = false;
        }


        Base.Core.ADSMgr.RequestRewardedVideoOn = true;
        Base.Core.ADSMgr.StartRequest();
    }

    private void InitState()
    {
        RegisterState(new MenuState());
        RegisterState(new PlayState());
        ChangeState(MenuState.ID);
    }
}
