/*
 * Counts down the faster-crate boost as an Entitas system. Initialize loads the remaining seconds
 * from DataProvider, and Execute runs every frame. While time remains, it turns on both the normal
 * and winter crate timers once and then pushes each one-second decrement to both. At zero it
 * switches both off and stores the value.
 */
using Entitas;
using BrataRen.CityMerge.Data;
using UnityEngine;

namespace Game.Scripts.Controllers
{
    public class FasterCratesController : IInitializeSystem, IExecuteSystem
    {
        private readonly GameDataContext gameDataContext;
        private float timeCounter;
        private bool active;
        private float waitTime = 1f;
        private readonly DataProvider _dataProvider;

        public FasterCratesController(GameDataContext gameDataContext, DataProvider dataProvider)
        {
            _dataProvider = dataProvider;

            this.gameDataContext = gameDataContext;
        }

        public float RemainingTime { get; set; }

        public void Initialize()
        {
            RemainingTime =  _dataProvider.GetFasterCrateRemainigTime();
            
            Debug.Log(" başladı : " + RemainingTime);
        }

        public void Execute()
        {
            if (RemainingTime > 0)
            {
                // The active flag makes the switch-on and first push happen only once per
                // countdown.
                if (!active)
                {
                    active = true;
                    gameDataContext.UpdateCrateTimerActive(true);
                    gameDataContext.UpdateWinterCrateTimerActive(true);
                    gameDataContext.UpdateCrateTimerRemaining(RemainingTime);
                    gameDataContext.UpdateWinterCrateTimerRemaining(RemainingTime);
                }

                // The counter is checked before this frame's delta is added, and the test is
                // strict, so each tick takes slightly over one second. For example, 3 remaining
                // ends after about 3 seconds plus three frames.
                if (timeCounter > waitTime)
                {
                    RemainingTime--;
                    timeCounter = 0f;
                    gameDataContext.UpdateCrateTimerRemaining(RemainingTime);
                    gameDataContext.UpdateWinterCrateTimerRemaining(RemainingTime);
                    if (RemainingTime <= 0)
                    {
                        active = false;
                        gameDataContext.UpdateCrateTimerActive(false);
                        gameDataContext.UpdateWinterCrateTimerActive(false);

                        // Saved only when the countdown ends, not on each tick.
                        _dataProvider.SaveFasterCrateRemainingTime(RemainingTime);
                    }
                }
                timeCounter += Time.deltaTime;
            }
        }
    }
}
