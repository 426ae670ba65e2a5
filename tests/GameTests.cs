/*
 * Plays the city merge game in the Unity player loop and checks its behaviour through the shared
 * log, the game's data context, the shop view and the stored player data. Most tests seed stored
 * data through DataProvider first, then build the scene and run the loop for a short time. A
 * restart is a Quit followed by a new Scene.Build in the same data folder, so stored values carry
 * over. Sound checks read the "[AudioSource] play" lines from the log.
 */
using System;
using System.Linq;
using BrataRen.CityMerge.Audio;
using BrataRen.CityMerge.Data;
using BrataRen.CityMerge.WorldArea;
using BrataRen.Framework.Services.UserService;
using BrataRen.Framework.UI;
using Entitas;
using Example;
using Game.Scripts;
using Game.Scripts.Controllers;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test instance gets a new empty data folder and its own captured log from PlayTest, and
    /// tests run one at a time, so stored ids and timers never leak between tests.
    /// </summary>
    public class GameTests : PlayTest
    {
        [Fact]
        public void TheStartRunsTheControllersItCreated()
        {
            // Seeds three seconds of faster-crate time so that the crate timer is running once
            // Start has loaded it.
            new DataProvider().SaveFasterCrateRemainingTime(3f);
            GameController game = Scene.Build();
            PlayerLoop.Run(0.3);

            Assert.Contains("[GameController] Awake", Log);
            Assert.Contains("[GameController] Start", Log);
            Assert.Equal("FREE", game.GameDataContext.MisteryBoxReplenishTime);
            Assert.True(game.GameDataContext.CrateTimerActive);
            // Quitting destroys the scene, which writes the OnDestroy line checked next.
            PlayerLoop.Quit();
            Assert.Contains("[GameController] OnDestroy", Log);
        }

        /// <summary>
        /// A second call within the same test reads the id that the first call stored, because both
        /// calls share the test's data folder.
        /// </summary>
        private static string StartUserProvider()
        {
            UserProvider users = new UserProvider();
            users.RegisterProvider(new DataProvider());
            users.Start();
            return users.GetUserID();
        }

        [Fact]
        public void TheUserIdIsGeneratedOnceAndReadOnTheNextStart()
        {
            string first = StartUserProvider();

            // A generated id is 32 lowercase hex characters.
            Assert.Matches("^[0-9a-f]{32}$", first);
            Assert.Contains("[UserService] Generated Id for user: " + first, Log);
            Assert.Equal(first, StartUserProvider());
            Assert.Contains("[UserService] Read userId from database: " + first, Log);
        }

        /// <summary>
        /// Both stored values are expected to be replaced by a newly generated id, which is then
        /// written back under the same key.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("521214d453fe36d20ac094dec9916bbd")]
        public void AStoredEmptyIdIsReplacedAndStored(string stored)
        {
            new DataProvider().SetString("userService_UserId", stored, true);

            string id = StartUserProvider();

            Assert.Matches("^[0-9a-f]{32}$", id);
            Assert.NotEqual(stored, id);
            Assert.Equal(id, new DataProvider().GetString("userService_UserId", null));
        }

        /// <summary>
        /// The countdown must continue from the stored claim time after a restart, not start again.
        /// </summary>
        [Fact]
        public void ClaimingTheGiftBoxStartsACountdownThatARestartContinues()
        {
            GameController game = Scene.Build();
            PlayerLoop.Run(0.1);
            UnityEngine.Object.FindObjectOfType<UINavigationController>().PushView("shop");
            PlayerLoop.Run(0.1);
            Assert.Equal("FREE", game.GameDataContext.MisteryBoxReplenishTime);
            Assert.True(game.shopPanelView.mysteryBoxButton.gameObject.activeSelf);

            game.shopPanelView.mysteryBoxButton.onClick.Invoke();
            PlayerLoop.Run(0.1);

            // A two-hour wait with under ten seconds gone shows as 01:59:5x; for example, 1h59m57s
            // left gives "01:59:57".
            Assert.StartsWith("01:59:5", game.GameDataContext.MisteryBoxReplenishTime);
            Assert.False(game.shopPanelView.mysteryBoxButton.gameObject.activeSelf);
            Assert.True(game.shopPanelView.mysteryBoxCountDownButton.gameObject.activeSelf);
            DateTime stored = new DataProvider().GetPlayerMysteryBoxTime(WorldType.City);
            // The stored claim time lies at most five seconds before now plus two hours.
            Assert.InRange(stored, DateTime.UtcNow.AddHours(2).AddSeconds(-5), DateTime.UtcNow.AddHours(2));

            PlayerLoop.Quit();
            game = Scene.Build();
            PlayerLoop.Run(0.1);
            Assert.StartsWith("01:59:5", game.GameDataContext.MisteryBoxReplenishTime);
        }

        /// <summary>
        /// A claim time in the past, whether about eleven years or half an hour ago, shows "FREE".
        /// One hour ahead shows "00:59:5x".
        /// </summary>
        [Theory]
        [InlineData(-24 * 365 * 11, "FREE")]
        [InlineData(-0.5, "FREE")]
        [InlineData(1, "00:59:5")]
        public void TheStoredClaimTimeDecidesTheGiftBox(double hoursFromNow, string text)
        {
            DataProvider data = new DataProvider();
            data.SetPlayerMysteryBoxTime(DateTime.UtcNow.AddHours(hoursFromNow), WorldType.City);
            data.PersistPlayerData();

            GameController game = Scene.Build();
            PlayerLoop.Run(0.1);

            Assert.StartsWith(text, game.GameDataContext.MisteryBoxReplenishTime);
        }

        /// <summary>
        /// The claim time expires 1.5 seconds after the scene starts, so the "FREE" text and the
        /// claim button must come back through the running timer, not from the startup check.
        /// </summary>
        [Fact]
        public void AClaimTimeThatPassesTurnsToFreeThroughTheTimer()
        {
            DataProvider data = new DataProvider();
            data.SetPlayerMysteryBoxTime(DateTime.UtcNow.AddSeconds(1.5), WorldType.City);
            data.PersistPlayerData();
            GameController game = Scene.Build();
            PlayerLoop.Run(0.1);
            UnityEngine.Object.FindObjectOfType<UINavigationController>().PushView("shop");

            PlayerLoop.Run(4, () => game.GameDataContext.MisteryBoxReplenishTime == "FREE");

            Assert.Equal("FREE", game.GameDataContext.MisteryBoxReplenishTime);
            Assert.True(game.shopPanelView.mysteryBoxButton.gameObject.activeSelf);
        }

        [Fact]
        public void FasterCratesCountDownEachSecondThenStopAndSave()
        {
            new DataProvider().SaveFasterCrateRemainingTime(3f);
            GameController game = Scene.Build();
            GameDataContext state = game.GameDataContext;
            PlayerLoop.Run(0.1);
            Assert.True(state.CrateTimerActive && state.WinterCrateTimerActive);
            Assert.Equal(3f, state.WinterCrateTimerRemaining);

            DateTime start = DateTime.UtcNow;
            // Starts with "3". Each new whole-second value is appended only when it differs from
            // the last character, so one step per second gives "3210".
            string counted = "3";
            PlayerLoop.Run(6, () =>
            {
                if (!counted.EndsWith(state.CrateTimerRemaining.ToString())) counted += state.CrateTimerRemaining;
                return !state.CrateTimerActive;
            });

            Assert.Equal("3210", counted);
            // Three one-second steps should take about three seconds, with a one-and-a-half-second
            // margin either side.
            Assert.InRange((DateTime.UtcNow - start).TotalSeconds, 2.5, 4.5);
            Assert.False(state.CrateTimerActive || state.WinterCrateTimerActive);
            Assert.Equal(0f, state.WinterCrateTimerRemaining);
            // The stopped timer saves zero, so a restart does not resume the crates.
            Assert.Equal(0f, new DataProvider().GetFasterCrateRemainigTime());
        }

        [Fact]
        public void QuickMergesRaiseTheComboSound()
        {
            GameController game = Scene.Build();
            PlayerLoop.Run(0.1);

            for (int merge = 0; merge < 6; merge++)
            {
                game.MergeComboController.OnMerge(new Entity(), new Entity());
            }

            // Merges in quick succession step through the combo sounds. The sixth merge stays at
            // mergeCombo5, so that sound is the highest step.
            Assert.Equal(new[] { "buildingsMerged", "mergeCombo2", "mergeCombo3", "mergeCombo4", "mergeCombo5", "mergeCombo5" }, Played);
        }

        [Fact]
        public void AMergeAfterTheGapStartsTheComboAgain()
        {
            // No scene is built here, so the AudioController object is added by hand before any
            // merge is played.
            new GameObject("AudioController").AddComponent<AudioController>();
            MergeComboController combo = new MergeComboController();
            combo.OnMerge(new Entity(), new Entity());
            // A pause of 3.1 seconds is long enough for the next merge to play the plain merge
            // sound again.
            System.Threading.Thread.Sleep(3100);

            for (int merge = 0; merge < 3; merge++)
            {
                combo.OnMerge(new Entity(), new Entity());
            }

            Assert.Equal(new[] { "buildingsMerged", "buildingsMerged", "mergeCombo2", "mergeCombo3" }, Played);
        }
    }
}
