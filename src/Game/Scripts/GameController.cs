/*
 * Boots the game from one behaviour. Awake makes the data, user and store providers, registers
 * them with ServiceLocator, initializes analytics with the user's IDs and puts the gift box,
 * faster crate and merge combo controllers into one Systems around a shared GameDataContext. Start
 * initializes the systems, registers this object as the shop view's controller and wires the claim
 * button; Update runs Execute then Cleanup each frame, and OnDestroy tears the systems down. The
 * shop view's appear and disappear calls go on to the gift box controller.
 */
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI.Views;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.Store;
using BrataRen.Framework.Services.UserService;
using BrataRen.Framework.UI;
using BrataRen.LockerLibrary.Services.Analytics;
using Entitas;
using Game.Scripts.Controllers;
using UnityEngine;

namespace Game.Scripts
{
    /// <summary>
    /// The game's start. Awake sets up the services and the controllers' systems; Start initializes
    /// them and joins the shop view to the gift box, Update executes and cleans them up each frame,
    /// and OnDestroy tears them down. It is the controller registered for the shop view.
    /// </summary>
    public class GameController : MonoBehaviour, IUIController
    {
        private const string ApplicationId = "citymerge";
        private const string ApplicationVersion = "1.0.0";

        /// <summary>
        /// Must be set before Start runs, which reads its viewId and claim button.
        /// </summary>
        public ShopPanelView shopPanelView;

        private Systems systems;
        private GiftBoxReplenishController giftBoxController;

        public GameDataContext GameDataContext { get; private set; }
        public MergeComboController MergeComboController { get; private set; }

        private void Awake()
        {
            Debug.Log("[GameController] Awake");
            ServiceLocator services = ServiceLocator.Instance;

            DataProvider dataProvider = new DataProvider();
            // Added twice, under its own type and under IDataStore, because GetService finds a
            // service only by the exact type it was added under.
            services.AddService(dataProvider);
            services.AddService<IDataStore>(dataProvider);

            UserProvider userProvider = new UserProvider();
            // The user provider gets the data provider before Start, and is started before its IDs
            // are read for GA.Init below.
            userProvider.RegisterProvider(dataProvider);
            userProvider.Start();
            services.AddService<IUserService>(userProvider);

            // Added under StoreProvider rather than its own type, so callers find it by that type.
            StoreProvider storeProvider = new OpenIABStoreProvider();
            storeProvider.RegisterProvider(dataProvider);
            services.AddService(storeProvider);

            GA.Init(new GAConfig
            {
                ApplicationId = ApplicationId,
                ApplicationVersion = ApplicationVersion,
                UserUniqueId = userProvider.GetUserID(),
                IDFA = userProvider.GetIDFA()
            });

            GameDataContext = new GameDataContext();
            // Kept in a field as well as added to the systems, because Start and the view
            // callbacks call it directly; it tracks the City world.
            giftBoxController = new GiftBoxReplenishController(GameDataContext, WorldType.City);
            MergeComboController = new MergeComboController();
            systems = new Systems()
                .Add(giftBoxController)
                .Add(new FasterCratesController(GameDataContext, dataProvider))
                .Add(MergeComboController);
        }

        private void Start()
        {
            Debug.Log("[GameController] Start");
            systems.Initialize();
            // FindObjectOfType gives null when there is no navigation controller, so one must
            // exist before this Start runs.
            FindObjectOfType<UINavigationController>().RegisterController(this, shopPanelView.viewId);
            shopPanelView.mysteryBoxButton.onClick.AddListener(giftBoxController.ClaimMisteryBox);
        }

        private void Update()
        {
            systems.Execute();
            systems.Cleanup();
        }

        private void OnDestroy()
        {
            Debug.Log("[GameController] OnDestroy");
            systems.TearDown();
        }

        public void OnViewAppear()
        {
            giftBoxController.OnViewOpened(shopPanelView);
        }

        public void OnViewDisappear()
        {
            giftBoxController.OnViewClosed();
        }
    }
}
