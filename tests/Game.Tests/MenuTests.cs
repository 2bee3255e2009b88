/*
 * Drives the startup, menu and play states through Game.App and the World helpers, then checks
 * their effects: loading progress, render settings, music, car models under the garage, and
 * graphics quality stepping down at low frame rates. ProgressObserver is registered with the
 * framework view to record each ProgressData notification. LowFrames feeds frames of 0.1 seconds
 * so that the frame-rate watcher sees 10 frames a second.
 */
using System.Collections.Generic;
using Base;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Once registered as a mediator, it is notified for ProgressData only and appends that data's
    /// ProgressValue each time, so a test can look for one value among all the reported steps.
    /// </summary>
    private class ProgressObserver : Mediator
    {
        public List<float> Values = new List<float>();

        public ProgressObserver() : base(1)
        {
        }

        public override List<int> ObserveDataIDs()
        {
            return new List<int> { ProgressData.ID };
        }

        public override void OnNotified(int dataID)
        {
            // The cast relies on ObserveDataIDs listing only ProgressData.ID.
            Values.Add(((ProgressData)Framework.Model.GetData(dataID)).ProgressValue);
        }
    }

    private static void LowFrames(int count)
    {
        // Each PlayerLoop.Frame gets a 0.1 second step, a rate of 10 frames a second.
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.Frame(0.1f);
        }
    }

    // The garage arrives while the menu loads its scene: progress reaches observers, render settings and music follow; exit hides the garage and stops the music;
    // coming back keeps one entry per car, read afresh.
    [Fact]
    public void GarageMenuLoadsPlaysMusicAndHidesTheGarageOnExit()
    {
        // Fog is turned off and set to white here, so the red fog seen later can only come from
        // the garage's RSSave.
        World.Reset();
        World.CarModel("Player/Car_1");
        RenderSettings.fog = false;
        RenderSettings.fogColor = Color.white;
        World.Startup(false);
        World.Frames(1);
        // The observer is registered a frame after startup and before the garage appears, yet it
        // still sees a progress value of one third.
        ProgressObserver observer = new ProgressObserver();
        Framework.View.RegisterMediator(observer);
        World.Frames(1);
        GameObject garage = World.Garage();
        SceneSetting sceneSetting = garage.GetComponent<SceneSetting>();
        // RSSave is changed after the garage appears but before the two frames that apply it.
        sceneSetting.RSSave.fog = true;
        sceneSetting.RSSave.fogColor = Color.red;
        World.Frames(2);

        Assert.Contains(1f / 3f, observer.Values);
        Assert.True(RenderSettings.fog);
        Assert.Equal(Color.red, RenderSettings.fogColor);
        AudioSource music = Game.App.GobalAudioList.GetComponentInChildren<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.True(App.StartAutoGraphicsQuality);
        LocalData localData = (LocalData)Framework.Model.GetData(LocalData.ID);
        // OnRefreshAudio reads mute and volume from the local archive and applies them to the
        // music source.
        localData.Archive.AudioMusicMute = false;
        localData.Archive.AudioMusicVolume = 0.4f;
        Game.App.OnRefreshAudio();
        Assert.False(music.mute);
        Assert.Equal(0.4f, music.volume);

        // Leaving for the play state hides the garage, stops the music and clears
        // StartAutoGraphicsQuality within three frames.
        Game.App.ChangeState(PlayState.ID);
        World.Frames(3);

        Assert.False(garage.activeSelf);
        Assert.False(music.isPlaying);
        Assert.False(App.StartAutoGraphicsQuality);

        ((PlayerData)Framework.Model.GetData(PlayerData.ID)).RefreshCar(new CarArchive { AssetID = 3, PowerIndex = 1, PaintColorIndex = 2 });
        Game.App.ChangeState(MenuState.ID);
        World.Frames(3);
        MenuState menu = (MenuState)Game.App.GetState(MenuState.ID);
        Assert.Equal(3, menu.CarArchiveObjList.Count);
        Assert.Equal(1, menu.CarArchiveObjList[menu.CarIndex].PowerIndex);
        Assert.Equal(2, menu.CarArchiveObjList[menu.CarIndex].PaintColorIndex);
    }

    // Switching cars creates each car once under the garage's DP_Car, shows only the chosen one and reuses it later;
    // a car that is made after the player switched away stays hidden.
    [Fact]
    public void SwitchCarModelCreatesEachCarOnceAndShowsOnlyTheChosenOne()
    {
        World.Reset();
        World.CarModel("Car_1");
        World.CarModel("Car_2");
        World.StartMenu();
        MenuState menu = (MenuState)Game.App.GetState(MenuState.ID);
        PlayerData playerData = (PlayerData)Framework.Model.GetData(PlayerData.ID);
        playerData.GetCarArchive(playerData.Archive.CurrentCarAssetID, out CarArchive owned);
        int callbacks = 0;

        // Each switch calls back once, so two switches give 2. The second car is parented under
        // TfDpCar, and the first, now hidden, keeps its front light effect playing.
        menu.SwitchCarModel(owned, () => callbacks++);
        World.Frames(2);
        Car first = menu.CpCar;
        menu.SwitchCarModel(new CarArchive { AssetID = 2 }, () => callbacks++);
        World.Frames(2);
        Car second = menu.CpCar;

        Assert.Equal(2, callbacks);
        Assert.Same(menu.TfDpCar, second.transform.parent);
        Assert.Equal("Car_2", second.TfCar.name);
        Assert.False(first.gameObject.activeSelf);
        Assert.True(first.Setting.Effect.IsFxFrontLightPlay);

        // Switching back reuses the first car. A null archive right after still calls back but
        // leaves that car current, and only two cars exist under TfDpCar.
        menu.SwitchCarModel(owned, () => callbacks++);
        menu.SwitchCarModel(null, () => callbacks++);
        World.Frames(5);

        Assert.Equal(4, callbacks);
        Assert.Same(first, menu.CpCar);
        Assert.True(first.gameObject.activeSelf);
        Assert.False(second.gameObject.activeSelf);
        Assert.Equal(2, menu.TfDpCar.childCount);

        // Car_3 is requested and then replaced by the owned car before any frame runs. Car_3 is
        // still made, giving three children, but it stays hidden, so the owned car is the only
        // active Car found.
        World.CarModel("Car_3");
        menu.SwitchCarModel(new CarArchive { AssetID = 3 }, null);
        menu.SwitchCarModel(owned, null);
        World.Frames(5);

        Assert.Equal(3, menu.TfDpCar.childCount);
        Assert.Same(first, menu.CpCar);
        Assert.Same(first, Assert.Single(menu.TfDpCar.GetComponentsInChildren<Car>()));
    }

    // The play state asks for the level scene (missing: Unity's error is logged), then still creates the player car from its model.
    [Fact]
    public void PlayStateLogsTheMissingLevelAndStillCreatesThePlayerCar()
    {
        World.Reset();
        World.CarModel("Player/Car_1");
        World.StartMenu();
        // World.Log returns what Unity logged while the state change ran for three frames.
        string log = World.Log(() =>
        {
            Game.App.ChangeState(PlayState.ID);
            World.Frames(3);
        });

        Assert.Equal(PlayState.ID, Game.App.CurStateId);
        Assert.Contains("Scene 'Scene/Area/GameLevel' couldn't be loaded", log);
        Assert.Contains("Completed!", log);
        // The player car is created under TfStartup from the Player/Car_1 model, with user racer
        // control.
        Car car = Game.App.TfStartup.GetComponentInChildren<Car>();
        Assert.Equal("Player/Car_1", car.TfCar.name);
        Assert.Equal(CarSetting.CarControlType.UserRacer, car.Setting.ControlType);
    }

    // A sustained low FPS steps quality down one level at a time (saved and applied), a good spell resets the countdown, never below Low.
    [Fact]
    public void SustainedLowFpsStepsGraphicsQualityDownToLow()
    {
        World.Reset();
        // Quality starts at 2 in the saved archive, and the 30 ordinary frames let the menu settle
        // before the low frames begin.
        App.SaveArchive("LocalData", new LocalArchive { GraphicsQuality = 2 });
        Transform camera = World.StartMenu().transform.Find("MenuCamera");
        World.Frames(30);

        // Thirty-five low frames, then 30 good ones, then 35 low again leave quality at 2: the
        // good spell resets the count, and 35 low frames are not enough. Thirty more low frames,
        // 65 in a row, drop it to 1, and that level is saved and applied to the camera effects.
        LowFrames(35);
        World.Frames(30);
        LowFrames(35);
        Assert.Equal(2, App.LoadArchive<LocalArchive>("LocalData").GraphicsQuality);

        LowFrames(30);
        Assert.Equal(1, App.LoadArchive<LocalArchive>("LocalData").GraphicsQuality);
        Assert.False(camera.GetComponent<DepthOfField>().enabled);
        Assert.True(camera.GetComponent<ColorCorrectionCurves>().enabled);

        // From level 1, 200 low frames, enough for several steps, end at 0 and turn off color
        // correction.
        LowFrames(200);
        Assert.Equal(0, App.LoadArchive<LocalArchive>("LocalData").GraphicsQuality);
        Assert.False(camera.GetComponent<ColorCorrectionCurves>().enabled);
    }
}
