using System;
using System.Collections.Generic;

namespace X10.FRB
{
    /// <summary>
    /// Runs every registered process once a frame. A process added is registered (OnRegister) at
    /// the start of the next Process, so its owner can still place it after adding it. A removed
    /// process gets OnRemove at once and is skipped for the rest of the frame. While paused, every
    /// process gets PausedUpdate instead of Update.
    /// </summary>
    public static class ProcessManager
    {
        private static List<IProcessable> _processes = new List<IProcessable>();
        private static List<IProcessable> _added = new List<IProcessable>();
        private static int _lastID;
        private static bool _paused;
        private static bool _pauseRequested;
        private static EventHandler _onPaused;

        public static bool Paused { get { return _paused; } }

        public static void Initialize()
        {
            _processes.Clear();
            _added.Clear();
            _paused = false;
            _pauseRequested = false;
            _onPaused = null;
        }

        public static void AddProcess(IProcessable process)
        {
            _added.Add(process);
        }

        /// <summary>
        /// A process removed before it was registered is dropped without OnRegister or OnRemove.
        /// </summary>
        public static void RemoveProcess(IProcessable process)
        {
            int index = _processes.IndexOf(process);
            if (index >= 0)
            {
                _processes[index] = null;
                process.OnRemove();
            }
            else
            {
                _added.Remove(process);
            }
        }

        /// <summary>
        /// The pause begins at the end of this frame's Process: onPaused is called first, then
        /// every process gets OnPause.
        /// </summary>
        public static void Pause(EventHandler onPaused)
        {
            _pauseRequested = true;
            _onPaused = onPaused;
        }

        /// <summary>
        /// Cancels a pause asked for this frame, so a scripted sequence that has just started is
        /// not paused.
        /// </summary>
        public static void DoNotPause()
        {
            _pauseRequested = false;
            _onPaused = null;
        }

        public static void Resume()
        {
            if (!_paused)
                return;
            _paused = false;
            for (int i = 0; i < _processes.Count; i++)
            {
                if (_processes[i] != null) _processes[i].OnResume();
            }
        }

        public static void Process()
        {
            while (_added.Count > 0)
            {
                IProcessable process = _added[0];
                _added.RemoveAt(0);
                _processes.Add(process);
                process.OnRegister(++_lastID);
                if (_paused) process.OnPause();
            }

            // Processes added during the loop wait for the next frame; removed ones leave a null.
            for (int i = 0; i < _processes.Count; i++)
            {
                IProcessable process = _processes[i];
                if (process == null) continue;
                if (_paused) process.PausedUpdate();
                else process.Update();
            }
            _processes.RemoveAll(p => p == null);

            if (_pauseRequested)
            {
                EventHandler onPaused = _onPaused;
                _pauseRequested = false;
                _onPaused = null;
                if (!_paused)
                {
                    _paused = true;
                    if (onPaused != null) onPaused(null, EventArgs.Empty);
                    for (int i = 0; i < _processes.Count; i++)
                    {
                        if (_processes[i] != null) _processes[i].OnPause();
                    }
                }
            }
        }
    }
}
