/*
 * Holds the crate timers and the gift box replenish text as values with private setters, changed
 * only through the Update methods; GameController shares one instance with its controllers.
 */
namespace BrataRen.CityMerge.Data
{
    /// <summary>
    /// The game state that the controllers update and the views read.
    /// </summary>
    public class GameDataContext
    {
        public bool CrateTimerActive { get; private set; }
        public bool WinterCrateTimerActive { get; private set; }
        public float CrateTimerRemaining { get; private set; }
        public float WinterCrateTimerRemaining { get; private set; }
        /// <summary>
        /// Kept as ready-to-show text, not a time; it stays null until the first update.
        /// </summary>
        public string MisteryBoxReplenishTime { get; private set; }

        public void UpdateCrateTimerActive(bool active)
        {
            CrateTimerActive = active;
        }

        public void UpdateWinterCrateTimerActive(bool active)
        {
            WinterCrateTimerActive = active;
        }

        public void UpdateCrateTimerRemaining(float remaining)
        {
            CrateTimerRemaining = remaining;
        }

        public void UpdateWinterCrateTimerRemaining(float remaining)
        {
            WinterCrateTimerRemaining = remaining;
        }

        public void UpdateMisteryBoxReplenishTime(string replenishTime)
        {
            MisteryBoxReplenishTime = replenishTime;
        }
    }
}
