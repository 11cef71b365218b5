/*
 * Builds the menu scene. A purchaser asset and a GameMgr object carry the ad, audio, attribution
 * and notification components, and a canvas holds the menu, game and rate panels. Objects are made
 * through Build's helpers, and serialized fields are set by name and value pairs. Button listeners
 * are added directly to controller methods. The menu's references to the game panel and its
 * widgets are set with Engine.Set only after those exist, and GameMgr is added last, once the
 * purchaser, canvas and menu controller it refers to are built.
 */
using System;
using com.adjust.sdk;
using GameFoundation.Components.UI;
using GameFoundation.Services;
using GoogleMobileAds.Api;
using HelixJump;
using UnityEngine;
using UnityEngine.UI;
using static Start.Build;

namespace Start
{
    /// <summary>
    /// Scene 0: the game manager with its services, and the canvas with the menu, the game panel
    /// and the rate panel.
    /// </summary>
    internal static class Scene0
    {
        public static void Build()
        {
            // The purchaser knows one non-consumable product, whose id is the app identifier
            // followed by ".noad".
            var purchaser = Engine.Asset<UnityPurchaseService>("UnityPurchaser",
                "_androidProductConfig", Nested(typeof(UnityPurchaseService), "ProductConfig",
                    "nonconsumableProducts", new[] {Application.identifier + ".noad"}));

            var mgr = Obj("GameMgr", null);
            // Only the Android config names banner, interstitial and rewarded units; the iOS
            // config gives just an app id. All three ad kinds retry every 5.
            var adMob = mgr.Add<AdMobSdk>(
                "_androidIdConfig", new AdMobSdk.IdConfig
                {
                    appId = "android-app", bannerUnitId = "android-banner", interstitialUnitId = "android-interstitial",
                    rewardedVideoUnitId = "android-rewarded"
                },
                "_iosIdConfig", new AdMobSdk.IdConfig {appId = "ios-app"},
                "_bannerPos", AdPosition.Bottom,
                "_bannerRetryInterval", 5, "_interstitialRetryInterval", 5, "_rewardedVideoRetryInterval", 5);
            mgr.Add<AudioSource>();
            mgr.Add<Adjust>("environment", AdjustEnvironment.Production);
            mgr.Add<AdjustInitializer>("_androidId", "android-token", "_iosId", "ios-token");
            // Four notifications are configured. The last two set no repeat interval, and the last
            // one's time is text that is not a clock time.
            var notification = typeof(LocalNotificationService);
            mgr.Add<LocalNotificationService>("_notifications", ArrayOf(notification, "Notification",
                Nested(notification, "Notification", "msg", "Your tower is waiting!", "time", "20:00",
                    "LocalNotificationRepeatInterval", LocalNotificationRepeatType.EveryDay),
                Nested(notification, "Notification", "msg", "New floors every hour", "time", "12:30",
                    "LocalNotificationRepeatInterval", LocalNotificationRepeatType.EveryHour),
                Nested(notification, "Notification", "msg", "", "time", "09:00"),
                Nested(notification, "Notification", "msg", "Unreadable time", "time", "not a time")));

            var canvas = Ui("Canvas", null);

            // The menu.
            var main = Ui("MainPanel", canvas.transform);
            // The menu controller gets unlock levels 5, 10 and 15 for the endless, turbo and
            // turbo-endless modes, matching the three mode buttons built with a lock image. The
            // level button has none.
            var menu = main.Add<MainPanelController>("_endlessUnlockLevel", 5, "_turboUnlockLevel", 10,
                "_turboEndlessUnlockLevel", 15, "_iapErrMsg", "Purchase failed, try again later");
            var level = ModeButton("Level", main.transform, false);
            var endless = ModeButton("Endless", main.transform, true);
            var turbo = ModeButton("Turbo", main.transform, true);
            var turboEndless = ModeButton("TurboEndless", main.transform, true);
            level.onClick.AddListener(menu.OnLevelBtnClick);
            endless.onClick.AddListener(menu.OnEndlessBtnClick);
            turbo.onClick.AddListener(menu.OnTurboBtnClick);
            turboEndless.onClick.AddListener(menu.OnTurboEndlessBtnClick);
            // The no-ad and restore handlers take the AdMob component, so they are wrapped in
            // lambdas rather than added as method groups.
            Button("NoAd", main.transform).onClick.AddListener(() => menu.OnNoAdBtnClick(adMob));
            Button("Restore", main.transform).onClick.AddListener(() => menu.OnRestoreBtnClick(adMob));
            var sound = Switcher("Sound", main.transform);
            var setting = Switcher("Setting", main.transform);
            var notice = Ui("NoticeBar", main.transform);
            // The notice bar has a disabled animator and a canvas group at alpha 0, so the host
            // treats it as hidden until something enables that animator. Its text keeps a {0}
            // placeholder for the level.
            var noticeAnimator = notice.Add<Animator>("_enabled", false);
            notice.Add<CanvasGroup>("alpha", 0f);
            Ui("Text", notice.transform).Add<Text>("text", "Reach level {0} to unlock");
            // The loading panel starts inactive and is handed to the menu controller below.
            var loading = Ui("Loading", canvas.transform, false);
            Ui("Text", loading.transform).Add<Text>("text", "Loading...");

            // The game panel: the HUD while playing, the result popups after.
            var game = Ui("GamePanel", canvas.transform, false);
            // The game panel's own background image is added disabled.
            game.Add<Image>("sprite", Sprite("popup_background"), "_enabled", false);
            var curLevel = Ui("CurLevel", game.transform).Add<Image>("sprite", Sprite("badge_reached"));
            var nextLevel = Ui("NextLevel", game.transform).Add<Image>("sprite", Sprite("badge_ahead"));
            var progress = Ui("Progress", game.transform).Add<Slider>();
            var score = Ui("Score", game.transform).Add<Text>("text", "0");
            // The result score, best score and the four result buttons start inactive, so only the
            // HUD shows when the panel is first activated.
            var resultScore = Ui("ResultScore", game.transform, false).Add<Text>();
            var bestScore = Ui("BestScore", game.transform, false).Add<Text>("text", "BEST {0}");
            var relive = Button("Relive", game.transform, false);
            var restart = Button("Restart", game.transform, false);
            // Restart also gets a disabled animator and a zero-alpha canvas group, so even when
            // activated it stays off the screen until that animator is enabled.
            restart.gameObject.Add<Animator>("_enabled", false);
            restart.gameObject.Add<CanvasGroup>("alpha", 0f);
            var next = Button("NextLevel", game.transform, false);
            var home = Button("Home", game.transform, false);

            // The rate panel: five stars and a submit button.
            var rate = Ui("RatePanel", canvas.transform, false);
            var stars = Ui("Stars", rate.transform);
            // The rate group uses star_on as its checked sprite, and each of its five Star
            // children starts on star_off.
            var rateGroup = stars.Add<RateGroup>("_checkStateSprite", Sprite("star_on"), "_onRate", new RateGroup.OnRate());
            var starOff = Sprite("star_off");
            for (var i = 1; i <= 5; i++) Ui($"Star{i}", stars.transform).Add<Image>("sprite", starOff);
            // The rate panel gets both store links, the stars, a Submit button built here, and a
            // rate limit of 3.
            var ratePanel = rate.Add<RatePanelController>("_rateAndroidUrl", "market://details?id=" + Application.identifier,
                "_rateIosUrl", "itms-apps://itunes.apple.com/app/id0", "_rateGroup", rateGroup,
                "_submitBtn", Button("Submit", rate.transform), "_rateLimit", 3);

            // The game panel shows Restart after 2 seconds and pops the rate panel at level 3.
            // Both platforms share one strategy of 3 restarts and 120 seconds of play.
            var panel = game.Add<GamePanelController>("_showRestartBtnDelaySeconds", 2f,
                "_curLevelBkgImg", curLevel, "_curLevelText", Ui("Text", curLevel.transform).Add<Text>(),
                "_nextLevelBkgImg", nextLevel, "_nextLevelText", Ui("Text", nextLevel.transform).Add<Text>(),
                "_progressSlider", progress, "_scoreText", score, "_resultScoreText", resultScore, "_bestScoreText", bestScore,
                "_reliveBtn", relive, "_restartBtn", restart, "_nextLevelBtn", next, "_homeBtn", home, "_adSdk", adMob,
                "_ratePanelPopupLevel", 3, "_ratePanel", ratePanel,
                "_androidStrategy", new GamePanelController.PlatformStrategyConfig {restartCnt = 3, playDuration = 120},
                "_iosStrategy", new GamePanelController.PlatformStrategyConfig {restartCnt = 3, playDuration = 120});
            // The popup's buttons close it as they start the next round.
            restart.onClick.AddListener(panel.RestartCurGamePlay);
            // Restart also hides Relive, and Next also hides itself, besides calling the
            // controller.
            restart.onClick.AddListener(() => relive.gameObject.SetActive(false));
            relive.onClick.AddListener(panel.ReliveCurGamePlay);
            next.onClick.AddListener(panel.NextLevelCurGamePlay);
            next.onClick.AddListener(() => next.gameObject.SetActive(false));
            home.onClick.AddListener(panel.OnHomeBtnClick);
            // Home swaps the panels itself: the game panel goes inactive and the menu active.
            home.onClick.AddListener(() =>
            {
                game.SetActive(false);
                main.SetActive(true);
            });

            // These references are set only now because the toggles, the notice animator, the
            // loading panel and above all the game panel controller did not exist when the menu
            // controller was added.
            Engine.Set(menu, "_soundToggle", sound, "_settingToggle", setting, "_gamePanel", panel,
                "_noticeBarAnimator", noticeAnimator, "_endlessBtn", endless, "_turboBtn", turbo,
                "_turboEndlessBtn", turboEndless, "_loadingPanel", loading);
            // GameMgr comes last, so every object it refers to already exists when it is added.
            mgr.Add<GameMgr>("_canvas", canvas, "_unityPurchaseService", purchaser,
                "_normalBtnSound", Clip("button", 0.1f), "_rewardVideoSound", Clip("reward_video", 0.5f), "_mainPanel", menu);
        }

        /// <summary>
        /// Every button gets a child named Text holding its name; the host's text list skips it
        /// because it sits under a Button.
        /// </summary>
        private static Button Button(string name, Transform parent, bool active = true)
        {
            var go = Ui(name, parent, active);
            Ui("Text", go.transform).Add<Text>("text", name);
            return go.Add<Button>();
        }

        /// <summary>
        /// A locked button gets a lock image before its Text child, and the host reports it as
        /// "&lt;name&gt;/lock".
        /// </summary>
        private static Button ModeButton(string name, Transform parent, bool locked)
        {
            var go = Ui(name, parent);
            if (locked) Ui("lock", go.transform).Add<Image>("sprite", Sprite("lock"));
            Ui("Text", go.transform).Add<Text>("text", name);
            return go.Add<Button>();
        }

        /// <summary>
        /// The Off and On children become the switcher's unchecked and checked images. The Toggle
        /// itself is returned, so callers wire and click it by name.
        /// </summary>
        private static Toggle Switcher(string name, Transform parent)
        {
            var go = Ui(name, parent);
            var off = Ui("Off", go.transform);
            var on = Ui("On", go.transform);
            var toggle = go.Add<Toggle>();
            go.Add<SwitcherToggle>("_unCheckedImg", off, "_checkedImg", on);
            return toggle;
        }
    }
}
