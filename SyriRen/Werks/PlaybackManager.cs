using System;
using System.Linq;
using System.Threading;
using System.Diagnostics;

namespace SyriRen.Werks
{
    public class PlaybackManager : IPlaybackManager
    {
        /// <summary>
        /// Callback timer that checks which cameras should start; it runs only between Play and
        /// Pause.
        /// </summary>
        private Timer _activityTimer;
        /// <summary>
        /// Time values here are kept in 100ns units.
        /// </summary>
        private long _referenceTime;
        private long _archivedElapsedTime;

        private Stopwatch _elapsedTime = new Stopwatch();

        private double _rate = 1.0;

        // converts from ticks based on the system clock to 100ns
        private double _100NSPerTick = (1000.0 * 1000.0 * 10.0) / Stopwatch.Frequency;

        private object _timerLock = new object();

        public PlaybackManager()
        {
            // create the call back timer
            // it stays stopped until playback starts and then runs every
            // 100 milliseconds
            _activityTimer = new Timer((x) => { TimerUpdate(x); }, null, Timeout.Infinite, 100);
        }

        /// <summary>
        /// This is the local reference clock value that was used to initialize
        /// the playback system.
        /// </summary>
        public long ReferenceTime
        {
            get
            {
                return _referenceTime;
            }

            set
            {
                _referenceTime = value;
                // A new reference time starts elapsed time again from zero.
                _archivedElapsedTime = 0;

                // restart the stopwatch if it is already running to keep all the time bases
                // in sync
                if (_elapsedTime.IsRunning)
                {
                    _elapsedTime.Reset();
                    _elapsedTime.Start();
                }
                else
                {
                    _elapsedTime.Reset();
                }
            }
        }

        /// <summary>
        /// Get the elapsed time between calls to play/pause and patch them with any previously
        /// archived values.
        /// </summary>
        public Int64 ElapsedTime
        {
            get
            {
                Int64 elapsedTicks = 0;

                // lock the timer - we don't want to update it while we are getting the value
                lock (_timerLock)
                {
                    elapsedTicks = _elapsedTime.ElapsedTicks;
                }

                // convert the stopwatch ticks to 100NS units, scaled by the playback rate
                Int64 elapsedTicks100NS = (Int64)(_100NSPerTick * _rate * elapsedTicks);

                return elapsedTicks100NS + _archivedElapsedTime;
            }
            set
            {
                // set the archive value and reset the timer
                _archivedElapsedTime = value;

                lock (_timerLock)
                {
                    if (_elapsedTime.IsRunning)
                    {
                        _elapsedTime.Reset();
                        _elapsedTime.Start();
                    }
                    else
                    {
                        _elapsedTime.Reset();
                    }
                }
            }
        }

        public Int64 CurrentReferenceTime
        {
            get
            {
                return _referenceTime + ElapsedTime;
            }
        }

        public double PlaybackRate
        {
            set
            {
                if (value != _rate)
                {
                    // store a snapshot of the elapsed time so the new rate
                    // will seemlessly contine from the old rate
                    _archivedElapsedTime = ElapsedTime;
                    _rate = value;

                    // reset the stopwatch if it's not paused
                    lock (_timerLock)
                    {
                        if (_elapsedTime.IsRunning)
                        {
                            _elapsedTime.Reset();
                            _elapsedTime.Start();
                        }
                        else
                        {
                            _elapsedTime.Reset();
                        }
                    }
                }
            }
        }

        #region ActivityTimer Functions

        public void Pause()
        {
            // lock the timer
            lock (_timerLock)
            {
                _elapsedTime.Stop();
                // Pauses the start checks together with the clock so none run against a stopped
                // time.
                _activityTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Play()
        {
            // lock the timer
            lock (_timerLock)
            {
                _elapsedTime.Start();
                // Due time 0 fires a check right away instead of waiting the first 100 ms.
                _activityTimer.Change(0, 100);
            }
        }

        /// <summary>
        /// The timer callback.
        /// </summary>
        /// <param name="state">Not Used.</param>
        public void TimerUpdate(object state)
        {
            long elapsedTime = CurrentReferenceTime;

            // Check if any cams need to start playback 
            G.CameraMgr.Playback_CheckIfAnyCamerasNeedToStart(elapsedTime);
        }
        #endregion
    }
}
