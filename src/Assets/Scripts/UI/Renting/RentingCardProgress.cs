/*
 * Counts a duration down once per second, and on each tick updates a time label and a progress
 * fill. SetDuration sets both the remaining and the maximum time and starts a repeating
 * PlayerLoopTimer. The timer is stopped by its CancellationTokenSource when the count reaches zero
 * or the component is disabled.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Game.Runtime;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class RentingCardProgress : ItemProgress
    {
        [SerializeField] private TMP_Text textTime;
        
        /// <summary>
        /// Seconds remaining. Each tick lowers it by one and clamps it at zero.
        /// </summary>
        private float _duration;
        /// <summary>
        /// The value from SetDuration, kept as the denominator for the fill ratio.
        /// </summary>
        private float _durationMax;
        private CancellationTokenSource _cts;
        
        #region Unity
        /// <summary>
        /// Stops the timer. Re-enabling does not restart it; only another SetDuration call does.
        /// </summary>
        private void OnDisable()
        {
            _cts?.Cancel();
        }
        #endregion
        
        
        private void StartUpdateTime()
        {
            // Cancels any timer still running before a new one is made, so two timers never tick
            // the same count.
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            // Repeats every second of scaled delta time in the Update loop. It calls
            // UpdateProgress with a null state.
            PlayerLoopTimer.StartNew(TimeSpan.FromSeconds(1), true, DelayType.DeltaTime, 
                PlayerLoopTiming.Update, _cts.Token, UpdateProgress, null);
        }
        
        /// <summary>
        /// The optional object parameter lets this method double as the timer's state callback.
        /// </summary>
        private void UpdateProgress(object obj = null)
        {
            _duration--;
            if (_duration < 0)
            {
                _duration = 0;
            }
            textTime.text = ((int)_duration).ToTime();
            // The fill is the remaining time over the maximum. For example, 45 of 90 seconds gives
            // 0.5.
            SetProgress(_duration / _durationMax, 0);
            if (_duration <= 0)
            {
                _cts.Cancel();
            }
        }
        
        public void SetDuration(long duration)
        {
            _duration = duration;
            _durationMax = duration;
            StartUpdateTime();
            // The immediate call also decrements. SetDuration(90) shows 89 at once, with a fill of
            // 89/90.
            UpdateProgress();
        }
    }
}
