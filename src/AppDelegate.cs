/*
 * Carries out the app lifecycle steps the scene controller forwards. On init it loads saved game
 * data, applies the sound settings, starts purchase verification, five ad networks with a
 * mediator, the leaderboard manager and the remote configurator, and turns on local notifications
 * for returning players. Becoming active clears the pending reminder and badge. Resigning active
 * schedules a reminder for the next 18:00 and saves game data.
 */
using System;
using UnityEngine;
using ralnoBex.InAppPurchases;
using ralnoBex.Ads;
using ralnoBex.GameCenter;

using Alpha;

public class AppDelegate : AppDelegateBase {

    protected internal override void ApplicationInit() {
        Application.targetFrameRate = 60;
        // Must come first: the sound settings and the session count below read the loaded data.
        GameData.Instance.LoadFromFile();

        //IAPManager
        uxIapManager.Instance.AddVerifier(new uxIapLocalVerifier());
        uxIapManager.Instance.AddVerifier(new uxIapStoreVerifier());
        uxIapManager.Instance.StartSdk();

        //Sound settings
        SoundManager.Instance.MuteMusic = !GameData.Instance.MusicEnabled;
        SoundManager.Instance.MuteSfx = !GameData.Instance.SfxEnabled;

        //Configure ads networks
        uxChartboost.Instance.StartSdk();
        uxVungle.Instance.StartSdk();
        uxUnityAds.Instance.StartSdk();
        uxAppLovin.Instance.StartSdk();
        uxAdColony.Instance.StartSdk();

        //Configure AdMediator
        var adMediator = AdMediator.Instance;
        // Parenting under the controller keeps these services alive across scene loads, since the
        // controller is never destroyed on load.
        adMediator.transform.parent = SceneController.Instance.transform;
        adMediator.AddNetwork(uxChartboost.Instance);
        adMediator.AddNetwork(uxVungle.Instance);
        adMediator.AddNetwork(uxUnityAds.Instance);
        adMediator.AddNetwork(uxAppLovin.Instance);
        adMediator.AddNetwork(uxAdColony.Instance);

        //Configure GameCenter and Leaderboards
        uxGameCenterManager.Instance.StartSdk().transform.parent = SceneController.Instance.transform;
        uxGameCenterManager.Instance.Leaderboards.Add(uxAssembly.Instance.LbLevel);

        //Configure AppConfigurator
        var conf = AppConfigurator.Instance;
        conf.transform.parent = SceneController.Instance.transform;
        // Loads only after parenting, so whatever the configurator starts lives on the persistent
        // object.
        conf.Load();

        // Notifications are set up only from the third session on.
        if(GameData.Instance.Sessions >= 3)
            ralnoBex.LocalNotifications.Instance.Init();

        Input.multiTouchEnabled = false;
    }

    protected internal override void ApplicationQuit() {
    }

    protected internal override void ApplicationBecomeActive() {
        // Uses the same "idle" id that the resign step schedules under, so only that reminder is
        // cancelled.
        ralnoBex.LocalNotifications.Instance.UnscheduleNotification("idle");
        ralnoBex.LocalNotifications.Instance.ApplicationIconBadgeNumber = 0;
    }

    protected internal override void ApplicationResignActive() {
        DateTime now = DateTime.Now;
        DateTime time = new DateTime(now.Year, now.Month, now.Day, 18, 0, 0);
        // At 18:00 or later the reminder moves to the next day, for example 19:05 gives tomorrow
        // 18:00 and 17:30 gives today 18:00.
        if(now.Hour >= 18)
            time = time.AddDays(1.0);
        ralnoBex.LocalNotifications.Instance.ScheduleNotification(
                "idle"
                , "Hey! Come back to the tower! You need to save the princess, remember?"
                , 1, time);

        GameData.Instance.SaveToFile();
    }
}
