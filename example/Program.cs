// The host's part, played by a console program: it starts the stand-in servers and points the code's
// host names at them, builds the scene as a scene file would, runs real-time frames, delivers the
// player's taps, makes one pass over the framework as a caller would, and quits.
using System;
using System.Collections.Generic;
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.UI.Views;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Store;
using BrataRen.Framework.Services.Verification;
using BrataRen.Framework.UI;
using Entitas;
using Game.Scripts;
using Game.Scripts.Controllers;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using TransitionType = BrataRen.Framework.UI.TransitionController.TransitionType;

namespace Example
{
    /// <summary>
    /// Creates in code the objects a scene file would hold, each with its fields filled in before
    /// it wakes.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// The game's scene: navigation, the shop and settings views, audio, and the start.
        /// </summary>
        public static GameController Build()
        {
            // Navigation and the event system come first, so they exist when the views wake and
            // register, and when GameController.Start looks the navigation controller up.
            new GameObject("UINavigationController").AddComponent<UINavigationController>();
            new GameObject("UIEventSystem").AddComponent<UIEventSystem>();
            // The shop scales up to show and down to hide, with zero start and end vectors; its
            // two buttons are made on their own objects inside configure, so they are set before
            // the view wakes.
            ShopPanelView shop = AddView<ShopPanelView>("shop", Transition(TransitionType.ScaleUp), Transition(TransitionType.ScaleDown), false,
                view =>
                {
                    view.mysteryBoxButton = new GameObject("MysteryBoxButton").AddComponent<Button>();
                    view.mysteryBoxCountDownButton = new GameObject("MysteryBoxCountDownButton").AddComponent<Button>();
                });
            // Slides in from 800 units below to the origin and fades out; it is not always shown.
            AddView<UIView>("settings", Transition(TransitionType.SlideIn, new Vector3(0f, -800f, 0f)), Transition(TransitionType.FadeOut));
            // Its Awake sets AudioController.Inst and adds the AudioSource.
            new GameObject("AudioController").AddComponent<AudioController>();
            // Made last, so the shop view handed to it already exists when its Awake builds the
            // services and systems.
            return Wake<GameController>("GameController", game => game.shopPanelView = shop);
        }

        /// <summary>
        /// A view with its transitions, made as a scene file holds it.
        /// </summary>
        public static T AddView<T>(string viewId, TransitionParameters transitionIn, TransitionParameters transitionOut, bool alwaysShow = false, Action<T> configure = null) where T : UIView, new()
        {
            return Wake<T>(viewId, view =>
            {
                // RectTransform and CanvasGroup are added while the object is still inactive.
                view.gameObject.AddComponent<RectTransform>();
                view.gameObject.AddComponent<CanvasGroup>();
                view.viewId = viewId;
                view.alwaysShow = alwaysShow;
                view.transitionIn = transitionIn;
                view.transitionOut = transitionOut;
                // Runs after the common fields, so a caller can read or override them.
                configure?.Invoke(view);
            });
        }

        public static TransitionParameters Transition(TransitionType type, Vector3 startVal = default(Vector3), Vector3 endVal = default(Vector3))
        {
            return new TransitionParameters { transitionType = type, startVal = startVal, endVal = endVal };
        }

        /// <summary>
        /// As a scene loads: the behaviour's fields are set before it wakes.
        /// </summary>
        private static T Wake<T>(string name, Action<T> setFields) where T : MonoBehaviour, new()
        {
            GameObject gameObject = new GameObject(name);
            // Unity does not call Awake on a component of an inactive object, so Awake waits until
            // SetActive(true) below, after setFields has run.
            gameObject.SetActive(false);
            T behaviour = gameObject.AddComponent<T>();
            setFields(behaviour);
            gameObject.SetActive(true);
            return behaviour;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // One port serves both host names set below.
            int port = StandIn.Servers.Start();
            Environment.SetEnvironmentVariable("UNITY_HOST_MAP",
                "iap.verifier.example=127.0.0.1:" + port + ",collector.analytics.example=127.0.0.1:" + port);

            GameController game = Scene.Build();
            // Looked up after Build, which made the only one.
            UINavigationController navigation = UnityEngine.Object.FindObjectOfType<UINavigationController>();
            // GameController.Start, which adds the claim listener and registers with navigation,
            // runs once frames begin, so frames must run before any tap.
            PlayerLoop.Run(1);
            Show(game, "started");

            // Frames follow the push so the scale-up can play before the scale is printed.
            navigation.PushView("shop");
            PlayerLoop.Run(0.5);
            Show(game, "shop opened, scale " + game.shopPanelView.transform.localScale);
            // Invokes the click in code, reaching ClaimMisteryBox through the listener added in
            // GameController.Start.
            game.shopPanelView.mysteryBoxButton.onClick.Invoke();
            PlayerLoop.Run(1.2);
            Show(game, "claim tapped");

            for (int merge = 0; merge < 6; merge++)
            {
                // Six merges, each with two new entities and a short run of frames between them.
                game.MergeComboController.OnMerge(new Entity(), new Entity());
                PlayerLoop.Run(0.3);
            }

            PlayerLoop.Pause(true);
            PlayerLoop.Run(0.5);
            PlayerLoop.Pause(false);
            PlayerLoop.Run(0.2);
            Show(game, "paused and resumed");
            // IsShowingPanel is read only after the scale-down frames have run.
            navigation.CloseView("shop");
            PlayerLoop.Run(0.5);
            Show(game, "shop closed, showing a panel: " + navigation.IsShowingPanel());

            // GA was initialized in GameController.Awake, so it already carries the app and user
            // IDs.
            GA.TrackEvent("level_completed", new Dictionary<string, string> { { "level", "3" }, { "stars", "2" } });
            GA.TrackRevenue(499);
            GA.TrackAttribution("example_campaign");

            // SceneAttachment.Instance is handed over as the ICoroutineController, and the
            // dictionary's keys match the names of IReceipt's properties.
            IVerifier verifier = VerifierFactory.create("android", SceneAttachment.Instance);
            IReceipt receipt = verifier.createReceiptFromDictionary(new Dictionary<string, string>
            {
                { "appId", "citymerge" }, { "bundleId", "com.example.citymerge" }, { "appVersion", "1.0.0" }, { "userId", GA.config.UserUniqueId },
                { "productId", "gems_pack_small" }, { "receipt", "{\"orderId\":\"example-order\"}" }, { "signature", "example-signature" }
            });
            // The revenue event goes along as JSON, built but not sent.
            verifier.Verify(receipt, (valid, error) => Console.WriteLine("[Example] verified: {0}, {1}: {2}", valid, error.type, error.message),
                JsonConvert.SerializeObject(GA.CreateServerRevenueEvent(499)));

            // Found under StoreProvider, the type GameController.Awake added it under; GetService
            // gives null for a type never added.
            StoreProvider store = ServiceLocator.Instance.GetService<StoreProvider>();
            store.FetchStoreItem(fetched => Console.WriteLine("[Example] store fetched: " + fetched), sku => Console.WriteLine("[Example] to restore: " + sku));
            store.RestorePurchases((restored, items) => Console.WriteLine("[Example] restored: {0}, {1} items", restored, items.Length));
            store.PurchaseStoreItemWithID("gems_pack_small", item => true, error => Console.WriteLine("[Example] purchase failed: " + error.message),
                (item, purchaseReceipt) => Console.WriteLine("[Example] purchased " + item.id));

            // The connect coroutine runs on SceneAttachment, and the frames that follow give it
            // time before quitting.
            SceneAttachment.AttachCoroutine(ConnectionController.Instance.Connect("https://collector.analytics.example/collect",
                () => Console.WriteLine("[Example] connected"), () => Console.WriteLine("[Example] not connected")));
            PlayerLoop.Run(2);
            PlayerLoop.Quit();
        }

        private static void Show(GameController game, string step)
        {
            // Prints the gift box replenish text and whether each button's own object is active.
            Console.WriteLine("[Example] {0}: gift box {1}, claim button {2}, countdown button {3}", step, game.GameDataContext.MisteryBoxReplenishTime,
                game.shopPanelView.mysteryBoxButton.gameObject.activeSelf, game.shopPanelView.mysteryBoxCountDownButton.gameObject.activeSelf);
        }
    }
}
