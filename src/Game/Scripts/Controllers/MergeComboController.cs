/*
 * Counts merges that follow one another within three seconds and plays a rising combo sound for
 * each. The first merge, or the first merge after a gap, plays a base sound and starts the count
 * at 1. Each later merge inside the window raises the count and picks a numbered sound, capped at
 * the fifth.
 */
using System;
using Entitas;
using BrataRen.CityMerge.Audio;

namespace Game.Scripts.Controllers
{
    public class MergeComboController : IInitializeSystem, IExecuteSystem
    {
        private int _comboCount;
        /// <summary>
        /// -1 means no combo is running; otherwise this holds the UTC ticks of the last merge.
        /// </summary>
        private long _lastMergeTime = -1;
        private const int Timeout = 3; //in sec
        private const string MergeSoundTag = "mergeCombo";

        public MergeComboController()
        {
        }

        public void Initialize()
        {
        }

        public void Execute()
        {
        }

        public void OnMerge(Entity dragged, Entity collided)
        {
            if (_lastMergeTime == -1)
            {
                _comboCount = 1;
                _lastMergeTime = DateTime.UtcNow.Ticks;
                AudioController.Inst.PlayEffect("buildingsMerged", false, 1f, 1f);
            }
            else
            {   
                var currentDateTime = DateTime.UtcNow;
                
                // The gap is measured from the previous merge rather than the first; for example,
                // merges at 0, 2 and 4.5 seconds give counts 1, 2 and 3.
                if ((currentDateTime -new DateTime(_lastMergeTime)).TotalSeconds <= Timeout)
                {
                    IncreaseComboCount();
                }
                else
                {
                    PersistComboPerks();
                    // After Reset, this late merge takes the -1 branch and starts a new combo at
                    // count 1.
                    Reset();
                    OnMerge(dragged, collided);
                }
            }
        }

        private void Reset()
        {
            _comboCount = 0;
            _lastMergeTime = -1;
        }

        private void PersistComboPerks()
        {
        }

        private void IncreaseComboCount()
        {
            _comboCount++;
            _lastMergeTime = DateTime.UtcNow.Ticks;
            
            if (_comboCount < 6)
            {
                // The lowest tag reached here is "mergeCombo2", since a combo's first merge plays
                // the base sound instead. A count of 7 or more falls to the else branch and
                // replays "mergeCombo5".
                AudioController.Inst.PlayEffect(MergeSoundTag +_comboCount, false, 1f, 1f);
            }
            else
            {
                AudioController.Inst.PlayEffect(MergeSoundTag +5, false, 1f, 1f);
            }
        }
    }
}
