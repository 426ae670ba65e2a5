/*
 * Tracks a per-world cooldown for a free mystery box and keeps the shop panel's display in step
 * with it. Initialize loads the next claim time from the DataProvider service and starts a
 * one-second timer; OnTimerTick flips ReadyForClaim once that time passes. Execute then pushes a
 * countdown or "FREE" label to the GameDataContext every frame and toggles the two shop buttons.
 * ClaimMisteryBox starts a new two-hour cooldown and saves it. Label updates are skipped between
 * OnViewClosed and the next OnViewOpened.
 */
using System;
using Entitas;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.UI.Views;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services;
using UnityEngine;
using System.Timers;

namespace Game.Scripts.Controllers
{
    public class GiftBoxReplenishController : IInitializeSystem, IExecuteSystem, ITearDownSystem
    {
        private readonly GameDataContext _gameDataContext;
        private readonly WorldType _worldType;
        private DataProvider _dataProvider;
        private bool _isRunning;
        private bool _updateView;
        private bool _readyForClaim;
        private System.Timers.Timer _timer;
        private DateTime _claimTime;
        private const int CoolDown = 2; //hours
        private ShopPanelView _shopPanelView;

        public GiftBoxReplenishController(GameDataContext gameDataContext, WorldType worldType)
        {
            _gameDataContext = gameDataContext;
            _worldType = worldType;
        }

        /// <summary>
        /// Pause handling is only needed during a countdown: true unregisters OnApplicationPause,
        /// and false removes any earlier registration before adding it again.
        /// </summary>
        public bool ReadyForClaim
        {
            get { return _readyForClaim; }
            set
            {
                _readyForClaim = value;

                if (_readyForClaim)
                {
                    SceneAttachment.RemovePauseListener(OnApplicationPause);
                }
                else
                {
                    SceneAttachment.RemovePauseListener(OnApplicationPause);
                    SceneAttachment.AddPauseListener(OnApplicationPause);
                }
            }
        }

        /// <summary>
        /// Time left until the box can be claimed; for example, a claim time 90 seconds ahead gives
        /// 90000, and it turns negative once that time has passed.
        /// </summary>
        public long TimerMilliseconds
        {
            get { return (long) _claimTime.Subtract(DateTime.UtcNow).TotalMilliseconds; }
        }

        void UpdateButtons()
        {
            if (_shopPanelView != null)
            {
                _shopPanelView.mysteryBoxButton.gameObject.SetActive(ReadyForClaim);
                _shopPanelView.mysteryBoxCountDownButton.gameObject.SetActive(!ReadyForClaim);
            }
        }

        /// <summary>
        /// The service lookup must come before CheckCounter, which reads from it; UpdateText(true)
        /// publishes a label even though no view is open yet.
        /// </summary>
        public void Initialize()
        {
            _dataProvider = ServiceLocator.Instance.GetService<DataProvider>();

            _isRunning = true;
            _updateView = false;
            _readyForClaim = true;

            CheckCounter();

            InitTimer();
            UpdateText(true);
        }

        private void InitTimer()
        {
            _timer = new System.Timers.Timer();
            _timer.Interval = 1000;
            _timer.Elapsed += OnTimerTick;
            _timer.Enabled = true;
            _timer.Start();
        }

        void CheckCounter(bool getTimeFromDatabase = true)
        {
            if (getTimeFromDatabase)
            {
                _claimTime = _dataProvider.GetPlayerMysteryBoxTime(_worldType);
            }

            // A default or very old stored time counts as ready, as does any time already reached.
            if (_claimTime.Subtract(DateTime.UtcNow).TotalSeconds <= 0 || _claimTime.Year < 2017)
            {
                ReadyForClaim = true;
            }
            else
            {
                ReadyForClaim = false;
            }
        }

        void OnApplicationPause(bool pause)
        {
            // On resume, the ready state is rechecked against the in-memory claim time rather than
            // re-read from storage.
            if (!pause)
            {
                CheckCounter(false);
                UpdateText();
            }
        }

        /// <summary>
        /// Fires once a second and only ever switches the box to ready; the switch back to waiting
        /// happens in CheckCounter or ClaimMisteryBox.
        /// </summary>
        public void OnTimerTick(object source, ElapsedEventArgs e)
        {
            if (_isRunning)
            {
                if (!ReadyForClaim)
                {
                    _claimTime.AddSeconds(-1);
                    if (_claimTime.Subtract(DateTime.UtcNow).TotalSeconds <= 0)
                    {
                        ReadyForClaim = true;
                    }
                }
            }
        }

        public void UpdateText(bool init = false)
        {
            if (!_updateView && !init)
            {
                return;
            }

            // Only hours, minutes and seconds are shown; for example, 1h 5m 3s left formats as
            // "01:05:03".
            string giftTimer = "FREE";

            if (!ReadyForClaim)
            {
                TimeSpan t = _claimTime.Subtract(DateTime.UtcNow);
                giftTimer = string.Format("{0:00}:{1:00}:{2:00}", t.Hours, t.Minutes, t.Seconds);
            }

            _gameDataContext.UpdateMisteryBoxReplenishTime(giftTimer);
        }

        public void Close()
        {
            _isRunning = false;
        }

        /// <summary>
        /// Only the first panel passed in is kept for button updates.
        /// </summary>
        public void OnViewOpened(ShopPanelView shopPanelView)
        {
            _updateView = true;
            if (_shopPanelView == null)
            {
                _shopPanelView = shopPanelView;
            }

            UpdateText();
        }

        public void OnViewClosed()
        {
            _updateView = false;
        }

        public void ClaimMisteryBox()
        {
            // The new claim time is saved and persisted before the state flips, and the flip turns
            // pause handling back on.
            _claimTime = DateTime.UtcNow.AddHours(CoolDown);

            _dataProvider.SetPlayerMysteryBoxTime(_claimTime, _worldType);
            _dataProvider.PersistPlayerData();

            ReadyForClaim = false;
        }

        public void Execute()
        {
            UpdateText();
            UpdateButtons();
        }

        /// <summary>
        /// Close only stops the tick logic, while teardown also stops and releases the timer.
        /// </summary>
        public void TearDown()
        {
            _isRunning = false;
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
        }
    }
}
